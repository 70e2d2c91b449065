/* 操作日志：操作日志报表 */
CREATE TABLE [LOG](
    [nID] COUNTER PRIMARY KEY,
    [logTime] DATETIME,
    [OPERATOR] INTEGER,
    [ObjectID] INTEGER,
    [ClassID] INTEGER,
    [Description] MEMO
)
