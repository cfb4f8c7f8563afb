/*
 * Maps each server location to a game server, a UUID server and a secret-skill endpoint, filled
 * once by the static constructor into a read-only static dictionary. The three getters share the
 * same lookup: a registered location returns its string, while an unregistered one such as None
 * logs an error and returns an empty string.
 */
using UnityEngine;
using System.Collections.Generic;

public class ServerInfo
{
    public enum ServerLocation
    {
        None, Alibaba, Test, Sheep, Dragon, Iting, JamKao, Localhost
    }

    /// <summary>
    /// Assigned only in the static constructor, so it is complete before any getter runs; no member
    /// of the class adds locations afterwards.
    /// </summary>
    static readonly Dictionary<ServerLocation, ServerData> _serverDic;

    public static string GetGameServerURL(ServerLocation location)
    {
        ServerData server;
        if(_serverDic.TryGetValue(location, out server))
        {
            return server.GameServer;
        }
        Ark.ArkDebug.LogError("Server location ERROR!");
        return string.Empty;
    }

    public static string GetUUIDServerURL(ServerLocation location)
    {
        ServerData server;
        if (_serverDic.TryGetValue(location, out server))
        {
            return server.UUIDServer;
        }
        Ark.ArkDebug.LogError("Server location ERROR!");
        return string.Empty;
    }

    /// <summary>
    /// Four of the seven registered locations set no SecretSkill, so for them this returns the
    /// empty default without logging, unlike an unregistered location.
    /// </summary>
    public static string GetSecretSkillURL(ServerLocation location)
    {
        ServerData server;
        if (_serverDic.TryGetValue(location, out server))
        {
            return server.SecretSkill;
        }
        Ark.ArkDebug.LogError("Server location ERROR!");
        return string.Empty;
    }



    /// <summary>
    /// Every endpoint defaults to empty, so an entry that omits one reads as an empty string rather
    /// than null.
    /// </summary>
    private class ServerData
    {
        public string GameServer = string.Empty;
        public string UUIDServer = string.Empty;
        public string SecretSkill = string.Empty;
    }

    /// <summary>
    /// The table is built in a local and published to the readonly field in one assignment at the
    /// end. A duplicate Add would throw, and the class would then fail with
    /// TypeInitializationException on first use.
    /// </summary>
    static ServerInfo()
    {
        Dictionary<ServerLocation, ServerData> _server = new Dictionary<ServerLocation, ServerData>();


        _server.Add(ServerLocation.Alibaba, new ServerData
        {
            GameServer = "http://203.0.113.10:8080",
            UUIDServer = "http://203.0.113.11:8083",
            SecretSkill = "http://203.0.113.10:8081"
        });

        _server.Add(ServerLocation.Test, new ServerData
        {
            GameServer = "http://10.2.192.54:8080",
            UUIDServer = "http://10.2.192.54:8083",
        });

        _server.Add(ServerLocation.Sheep, new ServerData
        {
            GameServer = "http://192.168.141.96:9090",
            UUIDServer = "http://192.168.141.96:8093",
            SecretSkill = "http://192.168.141.96:9091"
        });

        _server.Add(ServerLocation.Dragon, new ServerData
        {
            GameServer = "http://192.168.141.61:8080",
            UUIDServer = "http://192.168.141.61:8083",
        });

        _server.Add(ServerLocation.Iting, new ServerData
        {
            GameServer = "http://192.168.141.49:8080",
            UUIDServer = "http://192.168.141.49:8083",
        });

        _server.Add(ServerLocation.JamKao, new ServerData
        {
            GameServer = "http://192.168.141.147:8080",
            UUIDServer = "http://192.168.141.147:8083",
            SecretSkill = "http://192.168.141.147:8081"
        });

        _server.Add(ServerLocation.Localhost, new ServerData
        {
            GameServer = "http://localhost:8080",
            UUIDServer = "http://localhost:8083",
        });

        _serverDic = _server;
    }

    
}
