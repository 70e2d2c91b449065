/* 数据库版本升级记录：生成工具写入 */
CREATE TABLE [DBUpgradeRecord](
    [nID] int IDENTITY(1,1) PRIMARY KEY,
    [dtUpgradeTime] datetime NULL,
    [strVersion] nvarchar(50) NULL
)
