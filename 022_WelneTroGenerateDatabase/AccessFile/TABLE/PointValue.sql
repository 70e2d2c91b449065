/* 设备点历史值：点值报表、运行趋势、地图曲线 */
CREATE TABLE [PointValue](
    [nID] COUNTER PRIMARY KEY,
    [nDeviceID] INTEGER,
    [nIndex] INTEGER,
    [value] DOUBLE,
    [date] DATETIME
)
