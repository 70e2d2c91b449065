/* 报警记录：报警查询报表 */
CREATE TABLE [alarm](
    [nID] int IDENTITY(1,1) PRIMARY KEY,
    [nAlarmLevel] int NULL,
    [nAlarmClass] int NULL,
    [strAlarmDesc] nvarchar(255) NULL,
    [strDeviceName] nvarchar(255) NULL,
    [strOperator] nvarchar(50) NULL,
    [strConfirmDes] nvarchar(255) NULL,
    [nDevice] int NULL,
    [nAlarmSource] int NULL,
    [nAlarmSourceClass] int NULL,
    [nServerNo] int NULL,
    [dtOccurTime] datetime NULL,
    [dtConfirm] datetime NULL,
    [dtClearTime] datetime NULL,
    [bConfirm] int NOT NULL DEFAULT 0,
    [bClear] int NOT NULL DEFAULT 0
)
