/* 数据库版本升级记录：生成工具写入 */
CREATE TABLE [DBUpgradeRecord](
    [nID] COUNTER PRIMARY KEY,
    [dtUpgradeTime] DATETIME,
    [strVersion] TEXT(50)
)
