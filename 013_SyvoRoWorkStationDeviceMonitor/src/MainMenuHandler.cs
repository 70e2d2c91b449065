/*
 * Menu handler whose two commands open alarm settings dialogs, using the first connection of the
 * global server manager. Each command does nothing when the connection list is null, is empty or
 * has a null first entry. The colour settings dialog is queued through the dispatcher with
 * BeginInvoke, so it opens later on the UI thread. The filter way manager opens directly in the
 * calling code.
 */
using System;
using System.Windows.Controls;
using VCom.Windows;
using System.Windows;
using WelneTro.UiObject;
using WelneTro.UiMessage;
using WelneTro.Utility.MultiLanguage;
using Action = System.Action;
using SyvoRo.Data;
using Message = WelneTro.UiMessage.UiMessageBag;
namespace SyvoRo.WorkStation.DeviceMonitor
{
	public class MainMenuHandler : BaseTabMainMenuHandler
	{
		public MainMenuHandler(string mainMenuFileName):base(mainMenuFileName)
		{
		}

		public void AlarmShowSetting()
		{
			var list = ServerManager.GlobalServerManager.Communications;
			if (null != list && list.Count > 0)
			{
				var communicator = list[0];
				if (null != communicator)
				{
				System.Windows.Application.Current.Dispatcher.BeginInvoke(new Action(
					() =>
					{
						// The dialog is built from the remote machine code string of the first
						// connection.
						var dlg = new WelneTro.Alarm.AlarmEventsList.AlarmTypeColorSetInfo(communicator.RemoteStringMachineCode);
						dlg.ShowDialog(null,false,false);
					}));
				}
			}
		}
        public void AlarmFilterWaySetting()
        {
            var list = ServerManager.GlobalServerManager.Communications;
            if (null != list && list.Count > 0)
            {
                var communicator = list[0];
                if (null != communicator)
                {
                        // The manager dialog is given a fixed size of 550 by 600.
                        var dlg = new ManagerAlarmFilterWayWin(communicator);
                        dlg.Width = 550;
                        dlg.Height = 600;
                        dlg.ShowDialog(null, false, false);
                }
            }
        }
	}
}
