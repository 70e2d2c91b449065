/*
 * Waits on a ref flag without freezing the UI: sleeps 10 ms and pumps UiApplication.DoEvents until
 * finished, or timeOut ms pass; negative waits indefinitely.
 */
using System.Threading;

namespace WelneTro
{
    public class ThreadRunHelper
    {
        public static void MakeUIAlive(ref bool finished, int timeOut = 3000)
        {
            int nTmrLen = 10;
            int timer = 0;
            while ((!finished) && ((timeOut < 0) || (timer < timeOut)))
            {
                Thread.Sleep(nTmrLen);
                UiApplication.DoEvents();
                timer += nTmrLen;
            }
        }
    }
}
