/*
 * Base class that holds an exit flag set through the dispose pattern, plus a static routine that
 * calls Init_NameObject on ten classes in a fixed order. Disposing sets the flag, and IsExit
 * reports it.
 */
using System;

namespace WelneTro.UiObject
{
    public class UiAccessInitClass : IDisposable
    {
        /// <summary>
        /// Starts false in the constructor and becomes true only through Dispose(true).
        /// </summary>
        protected bool m_bExit;

        public bool IsExit()
        {
            return m_bExit;
        }

        protected UiAccessInitClass()
        {
            m_bExit = false;
        }

        private void MarkExit()
        {
            m_bExit = true;
        }

        /// <summary>
        /// Registers the wrapper of every access class.
        /// </summary>
        public static void InitDllAllClass()
        {
            UiNameObject.Init_NameObject();
            UiAccessObject.Init_NameObject();
            UiContainer.Init_NameObject();
            UiAreaGroup.Init_NameObject();
            UiOperator.Init_NameObject();
            UiAdminActor.Init_NameObject();
            UiOperatorGroup.Init_NameObject();
            WelneTroManagerGroupMJ.Init_NameObject();
            UiServiceGroupMJ.Init_NameObject();
            UiOndutyGroupMJ.Init_NameObject();
        }

        /// <summary>
        /// Only the explicit dispose path sets the exit flag; an override that skips this base call
        /// leaves IsExit false.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                MarkExit();
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
