// Stands in for the COM interop assembly of the Windows Script Host object model (IWshRuntimeLibrary,
// wshom.ocx), which an SDK-style build cannot generate. It reaches the same COM object, "WScript.Shell",
// by its ProgID at run time, so shortcuts are made for real (Windows only).
using System;
using System.Reflection;

namespace IWshRuntimeLibrary
{
    /// <summary>
    /// A shortcut (.lnk) being edited; Save writes it.
    /// </summary>
    public interface IWshShortcut
    {
        string TargetPath { get; set; }
        string WorkingDirectory { get; set; }
        int WindowStyle { get; set; }
        string Description { get; set; }
        string IconLocation { get; set; }
        void Save();
    }

    /// <summary>
    /// The shell object; CreateShortcut opens (or starts) the shortcut file at the given path.
    /// </summary>
    public class WshShell
    {
        private readonly object m_shell = Activator.CreateInstance(Type.GetTypeFromProgID("WScript.Shell", true));

        public object CreateShortcut(string PathLink)
        {
            return new WshShortcut(ComObject.Invoke(m_shell, "CreateShortcut", PathLink));
        }
    }

    internal class WshShortcut : IWshShortcut
    {
        private readonly object m_link;

        internal WshShortcut(object link)
        {
            m_link = link;
        }

        public string TargetPath
        {
            get { return (string)ComObject.Get(m_link, "TargetPath"); }
            set { ComObject.Set(m_link, "TargetPath", value); }
        }

        public string WorkingDirectory
        {
            get { return (string)ComObject.Get(m_link, "WorkingDirectory"); }
            set { ComObject.Set(m_link, "WorkingDirectory", value); }
        }

        public int WindowStyle
        {
            get { return Convert.ToInt32(ComObject.Get(m_link, "WindowStyle")); }
            set { ComObject.Set(m_link, "WindowStyle", value); }
        }

        public string Description
        {
            get { return (string)ComObject.Get(m_link, "Description"); }
            set { ComObject.Set(m_link, "Description", value); }
        }

        public string IconLocation
        {
            get { return (string)ComObject.Get(m_link, "IconLocation"); }
            set { ComObject.Set(m_link, "IconLocation", value); }
        }

        public void Save()
        {
            ComObject.Invoke(m_link, "Save");
        }
    }

    internal static class ComObject
    {
        internal static object Invoke(object target, string name, params object[] args)
        {
            return target.GetType().InvokeMember(name, BindingFlags.InvokeMethod, null, target, args);
        }

        internal static object Get(object target, string name)
        {
            return target.GetType().InvokeMember(name, BindingFlags.GetProperty, null, target, null);
        }

        internal static void Set(object target, string name, object value)
        {
            target.GetType().InvokeMember(name, BindingFlags.SetProperty, null, target, new object[] { value });
        }
    }
}
