/* 对象名称：操作日志报表按操作员、对象查名称 */
CREATE TABLE [NameObject](
    [nID] INTEGER PRIMARY KEY,
    [nClassID] INTEGER,
    [strFullName] TEXT(255)
)
