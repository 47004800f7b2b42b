// Stand-in for Vault Explorer's extensibility API (Autodesk.Connectivity.Explorer.Extensibility), which
// ships only with Vault Explorer: the types a plug-in implements and fills, read by a host such as
// examples/ExplorerHost. CustomEntityHandler and DetailPaneTab stay empty: ValteNo adds none.
using System;
using System.Collections.Generic;
using System.Drawing;
using Autodesk.DataManagement.Client.Framework.Vault.Currency.Connections;

namespace Autodesk.Connectivity.Explorer.Extensibility
{
    /// <summary>A plug-in: the host asks it for its commands and tells it of start, sign-in, sign-out and shutdown.</summary>
    public interface IExplorerExtension
    {
        IEnumerable<CommandSite> CommandSites();
        IEnumerable<CustomEntityHandler> CustomEntityHandlers();
        IEnumerable<DetailPaneTab> DetailTabs();
        IEnumerable<string> HiddenCommands();
        void OnLogOff(IApplication application);
        void OnLogOn(IApplication application);
        void OnShutdown(IApplication application);
        void OnStartup(IApplication application);
    }

    /// <summary>The host application; Connection is the signed-in vault, null when signed out.</summary>
    public interface IApplication
    {
        Connection Connection { get; }
    }

    /// <summary>What a command runs in: the application and what the user selected.</summary>
    public interface ICommandContext
    {
        IApplication Application { get; }
        IEnumerable<ISelection> CurrentSelectionSet { get; }
    }

    public enum CommandSiteLocation { ToolsMenu }

    public enum PaintStyle { TextAndImage }

    /// <summary>A place in the host's menus that holds commands, shown as a pull-down menu where DeployAsPulldownMenu is set.</summary>
    public class CommandSite
    {
        private readonly List<CommandItem> _commands = new List<CommandItem>();

        public CommandSite(string id, string label) { Id = id; Label = label; }

        public string Id { get; }
        public string Label { get; }
        public CommandSiteLocation Location { get; set; }
        public bool DeployAsPulldownMenu { get; set; }
        public IEnumerable<CommandItem> Commands => _commands;

        public void AddCommand(CommandItem command) => _commands.Add(command);
    }

    public class CommandItem
    {
        public CommandItem(string id, string label) { Id = id; Label = label; }

        public string Id { get; }
        public string Label { get; }
        public Image Image { get; set; }
        public PaintStyle ToolbarPaintStyle { get; set; }
        public bool MultiSelectEnabled { get; set; }
        public string Hint { get; set; }
        public string Description { get; set; }

        public event EventHandler<CommandItemEventArgs> Execute;

        /// <summary>What the host does when the user picks the command.</summary>
        public void RaiseExecute(ICommandContext context) => Execute?.Invoke(this, new CommandItemEventArgs(context));
    }

    public class CommandItemEventArgs : EventArgs
    {
        public CommandItemEventArgs(ICommandContext context) { Context = context; }

        public ICommandContext Context { get; }
    }

    public class CustomEntityHandler { }

    public class DetailPaneTab { }
}
