/*
 * Event data that pairs one alarm record with the integer id of the top-level server it belongs
 * to; both values stay settable after construction.
 */
using System;
using WelneTro.UiObject;

namespace WelneTro.Services
{
  public class AlarmEventArgs:EventArgs
  {
    private UiAlarm _alarmData;
    private int _serverId;
    public UiAlarm AlarmData
    {
      get => _alarmData;
      set => _alarmData = value;
    }
    public int ServerId
    {
      get => _serverId;
      set => _serverId = value;
    }
    public AlarmEventArgs(int topLevelServerId, UiAlarm alarmData)
    {
      AlarmData = alarmData;
      ServerId = topLevelServerId;
    }
  }
}
