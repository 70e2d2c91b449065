/* 报警记录：报警查询报表 */
CREATE TABLE [alarm](
    [nID] COUNTER PRIMARY KEY,
    [nAlarmLevel] INTEGER,
    [nAlarmClass] INTEGER,
    [strAlarmDesc] TEXT(255),
    [strDeviceName] TEXT(255),
    [strOperator] TEXT(50),
    [strConfirmDes] TEXT(255),
    [nDevice] INTEGER,
    [nAlarmSource] INTEGER,
    [nAlarmSourceClass] INTEGER,
    [nServerNo] INTEGER,
    [dtOccurTime] DATETIME,
    [dtConfirm] DATETIME,
    [dtClearTime] DATETIME,
    [bConfirm] INTEGER,
    [bClear] INTEGER
)
