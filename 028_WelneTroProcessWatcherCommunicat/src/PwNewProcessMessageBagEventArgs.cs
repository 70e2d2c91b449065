/*
 * Event argument that carries one PwNewProcessMessageBag, which can be replaced after
 * construction.
 */
using System;

namespace WelneTro.ProcessWatcher.Communication
{
    public class PwNewProcessMessageBagEventArgs : EventArgs
    {
        public PwNewProcessMessageBagEventArgs(PwNewProcessMessageBag bag)
        {
            this.MessageBag = bag;
        }

        public PwNewProcessMessageBag MessageBag { get; set; }
    }
}
