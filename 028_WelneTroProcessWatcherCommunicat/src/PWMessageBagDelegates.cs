namespace WelneTro.ProcessWatcher.Communication
{
    /// <summary>
    /// 发送包后，获得回应的回调
    /// </summary>
    /// <param name="comm"></param>
    /// <param name="msgRnd">接受到的数据包</param>
    /// <param name="msgRst">结果，传null表示超时</param>
    public delegate void PWMessageBagResponseCallback(PWClient comm, PWMessageBag msgRnd, PWMessageBag msgRst);
}
