// Stand-in for Microsoft.Office.Core: the host's menu bars and their controls.
namespace Microsoft.Office.Core
{
    using System.Collections.Generic;

    public enum MsoControlType { msoControlButton = 1 }

    public delegate void ClickHandler(CommandBarButton Ctrl, ref bool CancelDefault);

    public class CommandBarControl
    {
        public string Caption;
        public bool Enabled = true;
    }

    public class CommandBarButton : CommandBarControl
    {
        public event ClickHandler Click;

        // The host's click: nothing happens while the button is disabled.
        public void Execute()
        {
            bool cancelDefault = false;
            if (Enabled)
                Click?.Invoke(this, ref cancelDefault);
        }
    }

    public class CommandBarControls : List<CommandBarControl>
    {
        public CommandBarControl this[string caption] => Find(c => c.Caption == caption);

        /// <summary>
        /// This stub ignores Before and always appends; Office inserts the control before that
        /// position.
        /// </summary>
        public CommandBarControl Add(MsoControlType Type, object Id = null, object Parameter = null, object Before = null, object Temporary = null)
        {
            CommandBarControl button = new CommandBarButton();
            Add(button);
            return button;
        }
    }

    public class CommandBarPopup : CommandBarControl
    {
        public CommandBarControls Controls = new CommandBarControls();
    }

    public class CommandBar
    {
        public string Name;
        public CommandBarControls Controls = new CommandBarControls();
    }

    public class CommandBars : List<CommandBar>
    {
        public CommandBar this[string name] => Find(b => b.Name == name);
    }
}
