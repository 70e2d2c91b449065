/*
 * Represents the top node of a tree. It is fixed at level 0, keeps its own text, which it also
 * returns from ToString, and reports the largest possible OrderWeighing.
 */
namespace WelneTro.Tree
{

    public class UiTreeRootDataNode : UiTreeDataNode
    {

        #region Fields (1)

        private string m_strText = null;

        #endregion Fields

        public UiTreeRootDataNode(string displayText)
            : base(displayText)
        {
            this.Level = 0;
        }

        #region Properties (2)

        /// <summary>
        /// 文本
        /// </summary>
        public string Text
        {
            get
            {
                return m_strText;
            }
            set
            {
                if (m_strText != value)
                {
                    m_strText = value;
                    // Change notification goes through Tree only when the node has a parent; a
                    // root with no parent updates its text without raising OnNodeChanged.
                    if (this.ParentNode != null)
                    {
                        this.Tree.OnNodeChanged(new DataNodeEventArgs(this));
                    }
                }
            }
        }

        public override int OrderWeighing
        {
            get
            {
                return int.MaxValue;
            }
        }

        #endregion Properties

        /// <summary>
        /// Returns Text, not the display text passed to the constructor, so this stays null until
        /// Text is assigned.
        /// </summary>
        public override string ToString()
        {
            return this.Text;
        }

    }

}
