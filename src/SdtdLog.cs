/*
 * Filters logging by channel, where each channel has its own verbosity level, and copies log
 * messages to a file. Init builds a level table with every channel Off and fills it from the "log"
 * XML config. It then opens sdtd.log in the scratch path and subscribes OnLogMessage to
 * Logger.Main, which writes and flushes each message it receives to that file; Cleanup removes the
 * subscription and closes the writer. Out, Debug and Trace forward to Log.Out only when the
 * channel's level reaches theirs, and do nothing before Init. The public methods carry
 * Conditional, so calls to them are compiled out unless ENABLE_SDTD_LOGGING is defined.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Xml;
using UnityEngine;

/// <summary>
/// Easily configurable logging class, channel/level based, can save to log file, etc.
/// </summary>
public static class SdtdLog
{
    public enum Channel
    {
        General,
        Build,
        File,
        Save,
        Profile,
        Net,
        Matchmaking,
        Audio,
        UI,
        Entity,
        Localization,
        Presence,
        AccountLinking,
        VoiceChat,
        TerrainGen,
        DLC,
        GameSparks,
        /// <summary>
        /// Not a real channel: it sizes the level table, and SetChannelLevel treats it as the
        /// result for a name that matches no channel.
        /// </summary>
        Count
    }

    public enum Level
    {
        /// <summary>
        /// Ordered by verbosity, and a check passes when the channel's level is at least the call's
        /// level: a channel at Debug prints Out and Debug messages but not Trace, and Off prints
        /// nothing.
        /// </summary>
        Off,
        Out,
        Debug,
        Trace
    }

    /// <summary>
    /// Null when the file could not be opened or after Cleanup; OnLogMessage then skips writing.
    /// </summary>
    private static StreamWriter logWriter;

    /// <summary>
    /// Indexed by the Channel value; null until Init runs.
    /// </summary>
    private static Level[] channels;

    [Conditional("ENABLE_SDTD_LOGGING")]
    public static void Init()
    {
        // A new array holds Off in every slot, so channels the config does not mention stay
        // silent, and a second Init discards earlier settings.
        channels = new Level[(int)Channel.Count];
        try
        {
            LoadConfig(new XmlFile("log"));
        }
        catch (FileNotFoundException)
        {
            Log.Out("SdtdLog: No config found");
        }
        catch (Exception e)
        {
            Log.Error("Failed to load SdtdLog config file.");
            Log.Exception(e);
        }

        string path = string.Format("{0}/{1}", Utils.GetApplicationScratchPath(), "sdtd.log");
        try
        {
            // Passing false for append truncates any earlier sdtd.log each time Init runs.
            logWriter = new StreamWriter(path, false, Encoding.UTF8);
        }
        catch (Exception e)
        {
            Log.Out("Failed to register the log file writer: {0}", e.Message);
            Log.Out(e.StackTrace);
        }

        Logger.Main.LogCallbacks += OnLogMessage;
    }

    [Conditional("ENABLE_SDTD_LOGGING")]
    public static void Cleanup()
    {
        // Unsubscribing before closing stops messages logged below from reaching the writer that
        // is being closed.
        Logger.Main.LogCallbacks -= OnLogMessage;
        if (logWriter != null)
        {
            try
            {
                logWriter.Close();
                logWriter = null;
            }
            catch (Exception e)
            {
                logWriter = null;
                Log.Out("Failed to write to the log file writer: {0}", e.Message);
                Log.Out(e.StackTrace);
            }
        }
    }

    private static void OnLogMessage(string _msg, string _trace, LogType _type)
    {
        if (logWriter != null)
        {
            try
            {
                // Only the message text is written, and the trace and type are dropped; flushing
                // after each line keeps the file current if the process ends abruptly.
                logWriter.WriteLine(_msg);
                logWriter.Flush();
            }
            catch (Exception e)
            {
                // Cleanup closes and drops the writer and unsubscribes before the failure is logged,
                // so this Log.Out call does not come back through OnLogMessage to write again.
                Cleanup();
                Log.Out("Failed to write to the log file writer: {0}", e.Message);
                Log.Out(e.StackTrace);
            }
        }
    }

    [Conditional("ENABLE_SDTD_LOGGING")]
    public static void SetChannelLevel(string _channelName, string _levelName)
    {
        Channel channel = GetChannel(_channelName);
        // Unknown channel names are ignored, while the level name goes to GetLevel with Off as the
        // default argument.
        if (channel != Channel.Count)
        {
            SetChannelLevel(channel, GetLevel(_levelName));
        }
    }

    [Conditional("ENABLE_SDTD_LOGGING")]
    public static void SetAllOff()
    {
        // Covers every channel up to, but not including, Count.
        for (int i = 0; i < (int)Channel.Count; ++i)
        {
            SetChannelLevel((Channel)i, Level.Off);
        }
    }

    [Conditional("ENABLE_SDTD_LOGGING")]
    public static void ListChannels()
    {
        for (int i = 0; i < channels.Length; ++i)
        {
            SdtdConsole.Instance.Output(((Channel)i).ToStringCached() + "  =>  " + channels[i].ToStringCached());
        }
    }

    [Conditional("ENABLE_SDTD_LOGGING")]
    public static void Out(Channel _channel, string _format, params object[] _objects)
    {
        // The null check turns calls made before Init into no-ops.
        if (channels != null && channels[(int)_channel] >= Level.Out)
        {
            Log.Out(_format, _objects);
        }
    }

    [Conditional("ENABLE_SDTD_LOGGING")]
    public static void Debug(Channel _channel, string _format, params object[] _objects)
    {
        if (channels != null && channels[(int)_channel] >= Level.Debug)
        {
            Log.Out(_format, _objects);
        }
    }

    [Conditional("ENABLE_SDTD_LOGGING")]
    public static void Trace(Channel _channel, string _format, params object[] _objects)
    {
        if (channels != null && channels[(int)_channel] >= Level.Trace)
        {
            Log.Out(_format, _objects);
        }
    }

    private static void LoadConfig(XmlFile _logXml)
    {
        try
        {
            var childNodes = _logXml.XmlDoc.DocumentElement.ChildNodes;
            foreach (XmlNode node in childNodes)
            {
                // Reads only element children of the root that are named log, each with name and
                // level attributes; for example, <log name="Net" level="Debug"/> sets Net to
                // Debug.
                if (node.NodeType != XmlNodeType.Element || !node.Name.Equals("log"))
                    continue;

                var logElement = (XmlElement)node;
                try
                {
                    SetChannelLevel(logElement.GetAttribute("name"), logElement.GetAttribute("level"));
                }
                catch (Exception)
                {
                    // The rethrow reaches the outer catch, which logs the error and ends the loop,
                    // so entries after a failing one are not applied while earlier ones keep their
                    // levels.
                    throw new Exception("Error parsing name, level attributes. Either missing or wrong format");
                }
            }
        }
        catch (Exception e)
        {
            Log.Error("Parsing log config file " + _logXml.Filename + " (" + e.Message + ")");
            Log.Error("Loading of log config aborted due to errors! " + e.StackTrace);
        }
    }

    private static Channel GetChannel(string _channelName)
    {
        return EnumUtils.Parse<Channel>(_channelName, Channel.Count, true);
    }

    private static void SetChannelLevel(Channel _channel, Level _level)
    {
        channels[(int)_channel] = _level;
    }

    private static Level GetLevel(string _levelName)
    {
        return EnumUtils.Parse<Level>(_levelName, Level.Off, true);
    }
}
