using System;
using WelneTro.UiObject;

namespace WelneTro.Services
{
  public class AlarmEventArgs:EventArgs
  {
    private UiAlarm ad;
    private int ae;
    public UiAlarm AlarmData
    {
      get => ad;
      set => ad = value;
    }
    public int ServerId
    {
      get => ae;
      set => ae = value;
    }
    /// <summary>
    /// The server id comes first here but is stored in ServerId; the alarm data goes to AlarmData.
    /// </summary>
    public AlarmEventArgs(int topLevelServerId, UiAlarm alarmData)
    {
      AlarmData = alarmData;
      ServerId = topLevelServerId;
    }
  }
}
