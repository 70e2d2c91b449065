/* 报警联动录像文件：报警查询报表 */
CREATE TABLE [dvrlinkageResult](
    [nID] int IDENTITY(1,1) PRIMARY KEY,
    [nAlarmID] int NULL,
    [nMachineID] int NULL,
    [strFileName] nvarchar(255) NULL,
    [strFileMD5] nvarchar(50) NULL,
    [nFileLength] int NULL,
    [nActDeviceClassID] int NULL,
    [nActDeviceID] int NULL
)
