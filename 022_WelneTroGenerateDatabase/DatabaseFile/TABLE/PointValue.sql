/* 设备点历史值：点值报表、运行趋势、地图曲线 */
CREATE TABLE [PointValue](
    [nID] int IDENTITY(1,1) PRIMARY KEY,
    [nDeviceID] int NULL,
    [nIndex] int NULL,
    [value] float NULL,
    [date] datetime NULL
)
