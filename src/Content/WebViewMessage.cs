/*
 * Message from the web page to WebViewMessageHandler: a type name and its string arguments, fixed
 * once constructed.
 */
using System.Collections.Generic;
using System.Xml.Serialization;
using System;

namespace Content
{
    public class WebViewMessage
    {
        public WebViewMessage(string messageType, Dictionary<string, string> args)
        {
            Type = messageType;
            Args = args;
        }
    
        public string Type { get; private set; } 
        public Dictionary<string, string> Args { get; private set; }
    }
}
