// Stand-in for NetOffice's OfficeApi and Tools assemblies: command bars, custom task panes, the
// ribbon interfaces and the COMAddin base class that runs an add-in's connection sequence.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using NetOffice.OfficeApi.Enums;
using NetOffice.OfficeApi.Tools;
using NetOffice.Tools;

namespace NetOffice.OfficeApi.Enums
{
    public enum MsoControlType { msoControlButton = 1 }

    public enum MsoCTPDockPosition
    {
        msoCTPDockPositionLeft = 0, msoCTPDockPositionTop = 1, msoCTPDockPositionRight = 2,
        msoCTPDockPositionBottom = 3, msoCTPDockPositionFloating = 4
    }

    public enum MsoCTPDockPositionRestrict
    {
        msoCTPDockPositionRestrictNone = 0, msoCTPDockPositionRestrictNoChange = 1,
        msoCTPDockPositionRestrictNoHorizontal = 2, msoCTPDockPositionRestrictNoVertical = 3
    }

    public enum MsoShapeType
    {
        msoAutoShape = 1, msoChart = 3, msoPlaceholder = 14, msoTextBox = 17, msoTable = 19
    }

    public enum MsoTriState { msoTrue = -1, msoFalse = 0 }
}

namespace NetOffice.OfficeApi
{
    public interface IRibbonControl
    {
        string Id { get; }
    }

    public interface IRibbonUI
    {
        void Invalidate();
        void InvalidateControl(string ControlID);
    }

    public interface IRibbonExtensibility
    {
        string GetCustomUI(string RibbonID);
    }

    public interface ICustomTaskPaneConsumer
    {
        void CTPFactoryAvailable(object CTPFactoryInst);
    }

    public delegate void CommandBarButton_ClickEventHandler(CommandBarButton Ctrl, ref bool CancelDefault);

    public class CommandBars : COMObject
    {
        private readonly Dictionary<string, CommandBar> bars = new Dictionary<string, CommandBar>();

        public CommandBars(params string[] names)
        {
            foreach (var name in names)
                bars[name] = new CommandBar(name);
        }

        public CommandBar this[object index]
        {
            get { return bars[(string)index]; }
        }
    }

    public class CommandBar : COMObject
    {
        private static readonly string[] builtIn = { "Cut", "Copy", "Paste" };

        public CommandBar(string name)
        {
            Name = name;
            Controls = new CommandBarControls();
            Reset();
        }

        public string Name { get; private set; }

        public CommandBarControls Controls { get; private set; }

        public CommandBarControl FindControl(object Type, object Id, object Tag, object Visible, object Recursive)
        {
            foreach (var control in Controls)
                if (Tag is string && control.Tag == (string)Tag)
                    return control;
            return null;
        }

        /// <summary>Puts back the built-in items and drops the ones added for good (Temporary false);
        /// temporary items stay until the application closes.</summary>
        public void Reset()
        {
            foreach (var control in Controls)
                if (!control.BuiltIn && !control.Temporary)
                    Controls.Remove(control);
            for (int i = 0; i < builtIn.Length; i++)
                if (Controls.Find(builtIn[i]) == null)
                    Controls.Insert(Math.Min(Controls.Count, i),
                        new CommandBarButton(Controls) { Caption = builtIn[i], BuiltIn = true });
        }
    }

    public class CommandBarControls : Collection<CommandBarControl>
    {
        public CommandBarControl Add(object Type, object Id, object Parameter, object Before, object Temporary)
        {
            var button = new CommandBarButton(this) { Temporary = Temporary is bool && (bool)Temporary };
            int before = Before is int ? (int)Before : Count + 1;
            Insert(Math.Max(0, Math.Min(Count, before - 1)), button);
            return button;
        }

        internal CommandBarControl Find(string caption)
        {
            foreach (var control in this)
                if (control.BuiltIn && control.Caption == caption)
                    return control;
            return null;
        }
    }

    public class CommandBarControl : COMObject
    {
        private readonly CommandBarControls owner;

        internal CommandBarControl(CommandBarControls owner)
        {
            this.owner = owner;
        }

        public string Tag { get; set; }

        public string Caption { get; set; }

        public bool BuiltIn { get; internal set; }

        internal bool Temporary { get; set; }

        public void Delete(object Temporary)
        {
            owner.Remove(this);
        }

        public virtual void Execute()
        {
        }
    }

    public class CommandBarButton : CommandBarControl
    {
        internal CommandBarButton(CommandBarControls owner) : base(owner)
        {
        }

        public event CommandBarButton_ClickEventHandler ClickEvent;

        public string accName
        {
            get { return Caption; }
        }

        /// <summary>What the host does when the user clicks the item.</summary>
        public override void Execute()
        {
            bool cancel = false;
            ClickEvent?.Invoke(this, ref cancel);
        }
    }

    /// <summary>A task pane the host shows beside the document while it is visible.</summary>
    public class _CustomTaskPane : COMObject
    {
        private bool visible;

        internal _CustomTaskPane(string title, object contentControl)
        {
            Title = title;
            ContentControl = contentControl;
        }

        public event Action<_CustomTaskPane> Changed;

        public string Title { get; private set; }

        public object ContentControl { get; private set; }

        public MsoCTPDockPosition DockPosition { get; set; }

        public MsoCTPDockPositionRestrict DockPositionRestrict { get; set; }

        public int Width { get; set; }

        public bool Deleted { get; private set; }

        public bool Visible
        {
            get { return visible; }
            set
            {
                if (visible == value)
                    return;
                visible = value;
                (ContentControl as ITaskPane)?.OnVisibleStateChanged(value);
                Changed?.Invoke(this);
            }
        }

        /// <summary>Closes the pane and the host drops it; Office tells its content nothing.</summary>
        public void Delete()
        {
            if (Deleted)
                return;
            Deleted = true;
            Changed?.Invoke(this);
        }

        public override void Dispose()
        {
            (ContentControl as IDisposable)?.Dispose();
        }
    }

    /// <summary>The host's factory of task panes, handed to the add-in's CTPFactoryAvailable.</summary>
    public class CTPFactoryHost
    {
        public readonly List<_CustomTaskPane> Panes = new List<_CustomTaskPane>();

        public event Action<_CustomTaskPane> Changed;

        internal _CustomTaskPane Create(string progId, string title)
        {
            var pane = new _CustomTaskPane(title, Activator.CreateInstance(Registration.FindType(progId)));
            pane.Changed += p => Changed?.Invoke(p);
            Panes.Add(pane);
            Changed?.Invoke(pane);
            return pane;
        }
    }

    public class ICTPFactory : COMObject
    {
        private readonly CTPFactoryHost factory;

        public ICTPFactory(COMObject parentObject, object comProxy)
        {
            factory = (CTPFactoryHost)comProxy;
        }

        public _CustomTaskPane CreateCTP(string CTPAxID, string CTPTitle, object CTPParentWindow = null)
        {
            return factory.Create(CTPAxID, CTPTitle);
        }
    }

    /// <summary>Finds the classes Office would create from a ProgId or a type name.</summary>
    public static class Registration
    {
        public static Type FindType(string progIdOrName)
        {
            foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                Type[] types;
                try { types = assembly.GetTypes(); }
                catch (ReflectionTypeLoadException) { continue; }
                foreach (var type in types)
                {
                    var progId = type.GetCustomAttribute<System.Runtime.InteropServices.ProgIdAttribute>();
                    if (type.FullName == progIdOrName || (progId != null && progId.Value == progIdOrName))
                        return type;
                }
            }
            throw new TypeLoadException("No class is registered as " + progIdOrName);
        }
    }
}

namespace NetOffice.OfficeApi.Native
{
    public interface IRibbonUI : NetOffice.OfficeApi.IRibbonUI
    {
    }

    public interface IRibbonExtensibility : NetOffice.OfficeApi.IRibbonExtensibility
    {
    }
}

namespace NetOffice.Tools
{
    public enum LoadBehavior { DoNotLoad = 0, LoadAtStartup = 3, LoadOnDemand = 9, LoadOnce = 16 }

    public enum ext_ConnectMode { ext_cm_AfterStartup = 0, ext_cm_Startup = 1, ext_cm_External = 2, ext_cm_CommandLine = 3 }

    public enum ext_DisconnectMode { ext_dm_HostShutdown = 0, ext_dm_UserClosed = 1 }

    public enum ErrorMethodKind
    {
        OnConnection, OnDisconnection, OnAddInsUpdate, OnStartupComplete, OnBeginShutdown,
        GetCustomUI, CTPFactoryAvailable, CallbackInvoke
    }

    public delegate void OnConnectionEventHandler(object Application, ext_ConnectMode ConnectMode, object AddInInst, ref Array custom);

    public delegate void OnDisconnectionEventHandler(ext_DisconnectMode RemoveMode, ref Array custom);

    public delegate void OnStartupCompleteEventHandler(ref Array custom);

    [AttributeUsage(AttributeTargets.Class)]
    public class COMAddinAttribute : Attribute
    {
        public COMAddinAttribute(string name, string description, LoadBehavior loadBehavior)
        {
            Name = name;
            Description = description;
            LoadBehavior = loadBehavior;
        }

        public string Name { get; private set; }
        public string Description { get; private set; }
        public LoadBehavior LoadBehavior { get; private set; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class CustomUIAttribute : Attribute
    {
        public CustomUIAttribute(string value, bool isEmbeddedResource = false)
        {
            Value = value;
            IsEmbeddedResource = isEmbeddedResource;
        }

        public string Value { get; private set; }
        public bool IsEmbeddedResource { get; private set; }
    }
}

namespace NetOffice.Tools.Native
{
    public interface IDTExtensibility2
    {
        void OnConnection(object Application, ext_ConnectMode ConnectMode, object AddInInst, ref Array custom);
        void OnDisconnection(ext_DisconnectMode RemoveMode, ref Array custom);
        void OnAddInsUpdate(ref Array custom);
        void OnStartupComplete(ref Array custom);
        void OnBeginShutdown(ref Array custom);
    }
}

namespace NetOffice.OfficeApi.Tools
{
    public interface ITaskPane
    {
        void OnConnection(ICOMObject application, _CustomTaskPane parentPane, object[] customArguments);
        void OnDisconnection();
        void OnDockPositionChanged(MsoCTPDockPosition position);
        void OnVisibleStateChanged(bool visible);
    }

    /// <summary>
    /// Base of an Office add-in: raises the connection events for its subclass, answers GetCustomUI
    /// from the resource [CustomUI] names, and reports an exception from any of these, or from a
    /// ribbon callback, to OnError.
    /// </summary>
    public abstract class COMAddin : NetOffice.Tools.Native.IDTExtensibility2, NetOffice.OfficeApi.Native.IRibbonExtensibility, ICustomTaskPaneConsumer
    {
        protected COMAddin()
        {
            TaskPaneInstances = new List<ITaskPane>();
        }

        public event OnConnectionEventHandler OnConnection;

        public event OnStartupCompleteEventHandler OnStartupComplete;

        public event OnDisconnectionEventHandler OnDisconnection;

        public List<ITaskPane> TaskPaneInstances { get; private set; }

        public virtual void CTPFactoryAvailable(object CTPFactoryInst)
        {
        }

        protected virtual void OnError(ErrorMethodKind methodKind, Exception exception)
        {
        }

        public virtual string GetCustomUI(string RibbonID)
        {
            try
            {
                var attribute = GetType().GetCustomAttribute<CustomUIAttribute>();
                if (attribute == null)
                    return null;
                if (!attribute.IsEmbeddedResource)
                    return File.ReadAllText(attribute.Value);
                using (var stream = GetType().Assembly.GetManifestResourceStream(GetType().Namespace + "." + attribute.Value))
                using (var reader = new StreamReader(stream))
                    return reader.ReadToEnd();
            }
            catch (Exception exception)
            {
                OnError(ErrorMethodKind.GetCustomUI, exception);
                return null;
            }
        }

        /// <summary>Calls a ribbon callback of the add-in by name, as Office does.</summary>
        internal object CallbackInvoke(string name, object[] arguments)
        {
            try
            {
                var method = GetType().GetMethod(name, BindingFlags.Public | BindingFlags.Instance, null,
                    Array.ConvertAll(arguments, a => a.GetType()), null);
                if (method == null)
                    throw new MissingMethodException(GetType().Name, name);
                return method.Invoke(this, arguments);
            }
            catch (Exception exception)
            {
                OnError(ErrorMethodKind.CallbackInvoke, exception is TargetInvocationException ? exception.InnerException : exception);
                return null;
            }
        }

        void NetOffice.Tools.Native.IDTExtensibility2.OnConnection(object Application, ext_ConnectMode ConnectMode, object AddInInst, ref Array custom)
        {
            try { OnConnection?.Invoke(Application, ConnectMode, AddInInst, ref custom); }
            catch (Exception exception) { OnError(ErrorMethodKind.OnConnection, exception); }
        }

        void NetOffice.Tools.Native.IDTExtensibility2.OnDisconnection(ext_DisconnectMode RemoveMode, ref Array custom)
        {
            try
            {
                foreach (var pane in TaskPaneInstances)
                    pane.OnDisconnection();
                OnDisconnection?.Invoke(RemoveMode, ref custom);
            }
            catch (Exception exception) { OnError(ErrorMethodKind.OnDisconnection, exception); }
        }

        void NetOffice.Tools.Native.IDTExtensibility2.OnAddInsUpdate(ref Array custom)
        {
        }

        void NetOffice.Tools.Native.IDTExtensibility2.OnStartupComplete(ref Array custom)
        {
            try { OnStartupComplete?.Invoke(ref custom); }
            catch (Exception exception) { OnError(ErrorMethodKind.OnStartupComplete, exception); }
        }

        void NetOffice.Tools.Native.IDTExtensibility2.OnBeginShutdown(ref Array custom)
        {
        }
    }
}
