/* 报警联动录像文件：报警查询报表 */
CREATE TABLE [dvrlinkageResult](
    [nID] COUNTER PRIMARY KEY,
    [nAlarmID] INTEGER,
    [nMachineID] INTEGER,
    [strFileName] TEXT(255),
    [strFileMD5] TEXT(50),
    [nFileLength] INTEGER,
    [nActDeviceClassID] INTEGER,
    [nActDeviceID] INTEGER
)
