// Stand-in for Vlc.DotNet 1.x's core part (the player context, its startup options, media and events), for 018.
using System;
using System.Collections.Generic;

namespace Vlc.DotNet.Core
{
    public enum VlcLogVerbosities { None, Debug }

    public class VlcLogOptions
    {
        /// <summary>The player's log goes to vlc-log.txt in the temp folder (ffmpeg's report file).</summary>
        public bool LogInFile { get; set; }
        /// <summary>The player's log is copied to this process's standard error.</summary>
        public bool ShowLoggerConsole { get; set; }
        public VlcLogVerbosities Verbosity { get; set; }
    }

    public class VlcStartupOptions
    {
        /// <summary>ffmpeg reads no configuration file, so it always ignores one.</summary>
        public bool IgnoreConfig { get; set; }
        public readonly VlcLogOptions LogOptions = new VlcLogOptions();
    }

    /// <summary>Process-wide player setup; the player engine is Debian's ffmpeg, found on the PATH.</summary>
    public static class VlcContext
    {
        public static readonly VlcStartupOptions StartupOptions = new VlcStartupOptions();
        public static bool IsInitialized { get; private set; }

        public static void Initialize()
        {
            IsInitialized = true;
        }
    }

    public class VlcEventArgs<T> : EventArgs
    {
        public VlcEventArgs(T data)
        {
            Data = data;
        }

        public T Data { get; private set; }
    }

    public delegate void VlcEventHandler<TSender, TData>(TSender sender, VlcEventArgs<TData> e);
}

namespace Vlc.DotNet.Core.Medias
{
    /// <summary>A media given by its MRL: a file path or a URL that ffmpeg opens.</summary>
    public class LocationMedia
    {
        public LocationMedia(string location)
        {
            Location = location;
        }

        public string Location { get; private set; }

        /// <summary>VLC input options (":name=value"); ffmpeg has no counterpart, so they are kept but not applied.</summary>
        public readonly List<string> Options = new List<string>();

        public void AddOption(string option)
        {
            Options.Add(option);
        }
    }
}
