// Stand-in for the vault SDK client's file handling (Autodesk.DataManagement.Client.Framework.*): FileManager adds,
// checks in, downloads and checks out files on the stand-in server (VaultServer); entities, settings and results.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Autodesk.DataManagement.Client.Framework.Currency;
using Autodesk.DataManagement.Client.Framework.Vault.Currency.Connections;
using Autodesk.DataManagement.Client.Framework.Vault.Currency.Entities;
using Autodesk.DataManagement.Client.Framework.Vault.Results;
using Autodesk.DataManagement.Client.Framework.Vault.Settings;
using VaultSdk.StandIn;
using WS = Autodesk.Connectivity.WebServices;

namespace Autodesk.DataManagement.Client.Framework.Currency
{
    public class FilePathAbsolute
    {
        public FilePathAbsolute(string fullPath) { FullPath = fullPath; }
        public string FullPath { get; }
    }
}

namespace Autodesk.DataManagement.Client.Framework.Vault.Currency.Entities
{
    public class Folder
    {
        public Folder(Connection connection, WS.Folder folder) { Wrapped = folder; }
        internal WS.Folder Wrapped { get; }
    }

    /// <summary>A file version; its checkout state is read from the server when asked.</summary>
    public class FileIteration
    {
        private readonly Connection _connection;
        public FileIteration(Connection connection, WS.File file) { _connection = connection; File = file; }
        internal WS.File File { get; }
        public string EntityName => File.Name;
        public bool IsCheckedOut => _connection.WebServiceManager.State.CheckedOutBy.ContainsKey(File.MasterId);
        public long CheckedOutUserId => IsCheckedOut ? _connection.WebServiceManager.State.CheckedOutBy[File.MasterId] : -1;
    }
}

namespace Autodesk.DataManagement.Client.Framework.Vault.Settings
{
    public class AcquireFilesSettings
    {
        [Flags] public enum AcquisitionOption { Download = 1, Checkout = 2 }

        public AcquireFilesSettings(Connection connection, bool unused) { }
        public AcquisitionOption DefaultAcquisitionOption { get; set; }
        internal List<(FileIteration File, AcquisitionOption Option, FilePathAbsolute Path)> Files { get; } = new List<(FileIteration, AcquisitionOption, FilePathAbsolute)>();

        public void AddFileToAcquire(FileIteration file, AcquisitionOption option, FilePathAbsolute localPath = null) => Files.Add((file, option, localPath));
    }
}

namespace Autodesk.DataManagement.Client.Framework.Vault.Results
{
    public class AcquireFilesResults
    {
        public bool IsCancelled { get; internal set; }
        public IEnumerable<FileAcquisitionResult> FileResults { get; internal set; }
    }
    public class FileAcquisitionResult { public FileIteration NewFileIteration { get; internal set; } }
}

namespace Autodesk.DataManagement.Client.Framework.Vault.Services
{
    public class FileManager
    {
        private readonly Connection _connection;
        public FileManager(Connection connection) { _connection = connection; }
        private VaultState State => _connection.WebServiceManager.State;

        /// <summary>Stores the stream's content as version 1 of a new file in the folder; the stream stays open, for its caller to close.</summary>
        public FileIteration AddFile(Folder parent, string fileName, string comment, DateTime lastWrite, object associations, object bom,
            WS.FileClassification classification, bool hidden, Stream stream)
        {
            var content = new MemoryStream();
            stream.CopyTo(content);
            // The comment, classification and hidden arguments are ignored in this stub, whereas
            // the Vault SDK records the comment on the new version.
            return new FileIteration(_connection, State.AddFile(parent.Wrapped.Id, fileName, content.ToArray(), lastWrite));
        }

        /// <summary>Stores the local file's content as a new version of a file checked out to the signed-in user.</summary>
        public FileIteration CheckinFile(FileIteration file, string comment, bool keepCheckedOut, object associations, object bom, bool option,
            string newFileName, WS.FileClassification classification, bool hidden, FilePathAbsolute localPath)
        {
            long masterId = file.File.MasterId;
            if (file.CheckedOutUserId != _connection.UserID) throw new Exception(file.EntityName + " is not checked out to you");
            WS.File version = State.AddVersion(masterId, System.IO.File.ReadAllBytes(localPath.FullPath), System.IO.File.GetLastWriteTime(localPath.FullPath));
            // The check-in comment is likewise dropped here.
            version.Name = newFileName ?? version.Name;
            if (!keepCheckedOut) State.CheckedOutBy.Remove(masterId);
            return new FileIteration(_connection, version);
        }

        /// <summary>Writes the latest content to the given local paths and/or checks the files out to the signed-in user.</summary>
        public AcquireFilesResults AcquireFiles(AcquireFilesSettings settings)
        {
            var results = new List<FileAcquisitionResult>();
            foreach (var (file, option, path) in settings.Files)
            {
                WS.File latest = State.LatestFile(file.File.MasterId);
                if (option.HasFlag(AcquireFilesSettings.AcquisitionOption.Checkout))
                {
                    if (file.IsCheckedOut && file.CheckedOutUserId != _connection.UserID) throw new Exception(file.EntityName + " is checked out by another user");
                    State.CheckedOutBy[latest.MasterId] = _connection.UserID;
                }
                // Without a local path nothing is written in this stub; the Vault SDK downloads to
                // the working folder in that case.
                if (option.HasFlag(AcquireFilesSettings.AcquisitionOption.Download) && path != null) System.IO.File.WriteAllBytes(path.FullPath, State.Contents[latest.Id]);
                results.Add(new FileAcquisitionResult { NewFileIteration = new FileIteration(_connection, latest) });
            }
            return new AcquireFilesResults { FileResults = results };
        }
    }
}
