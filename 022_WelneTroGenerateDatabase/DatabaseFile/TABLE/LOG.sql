/* 操作日志：操作日志报表 */
CREATE TABLE [LOG](
    [nID] int IDENTITY(1,1) PRIMARY KEY,
    [logTime] datetime NULL,
    [OPERATOR] int NULL,
    [ObjectID] int NULL,
    [ClassID] int NULL,
    [Description] nvarchar(1000) NULL
)
