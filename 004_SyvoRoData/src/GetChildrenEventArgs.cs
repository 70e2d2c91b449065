/*
 * Event data that handlers can cancel, carrying one settable UiTreeDataNode.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;

using WelneTro.Tree;

namespace SyvoRo.Data
{
    public class GetChildrenEventArgs : CancelEventArgs
    {
        public UiTreeDataNode DataNode { get; set; }
    }
}
