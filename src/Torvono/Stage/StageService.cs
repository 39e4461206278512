/*
 * Defines the error payload a Socket.IO error can carry and a chat message shape, with CustomError
 * adding that payload to the library's Error.
 */
using BestHTTP.SocketIO3;
using GameAnalyticsSDK;
using GameAnalyticsSDK.Events;
using Newtonsoft.Json.Linq;
using UnityEngine;

namespace Torvono.Stage
{
    public class ErrorData
    {
        public string code;
        public string content;
        public string type;
        public string message;
        public string gameVersion;
    }

    class CustomError : Error
    {
        public ErrorData data;

        public override string ToString()
        {
            // Null-conditional access prints empty slots instead of throwing when data is absent.
            return $"[CustomError {message}, {data?.code}, {data?.content}, {data?.type}, {data?.message}, {data?.gameVersion}]";
        }
    }
    
    // ReSharper disable once IdentifierTypo
    public class ChatMessageContract
    {
        public string playerId;
        public string message;
    }
}
