/* 对象名称：操作日志报表按操作员、对象查名称 */
CREATE TABLE [NameObject](
    [nID] int NOT NULL PRIMARY KEY,
    [nClassID] int NULL,
    [strFullName] nvarchar(255) NULL
)
