using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Messaging;
using UI;

namespace UI
{
	/**
	 * This file are for messaging from webview on osx platform to unity.
	 **/
	
	public class OSXWebViewCallbackReceiver : MonoBehaviour
	{
		private static OSXWebViewCallbackReceiver instance;

		public Queue<MessageItem> MessageQueue = new Queue<MessageItem>();

		public static OSXWebViewCallbackReceiver Instance
		{
			get { return instance; }
		}

		void Awake()
		{
			this.gameObject.name = "OSXWebViewCallbackReceiver";
			
			// The receiver that ran Awake most recently becomes the static Instance.
			instance = this;
		}
		
		public struct MessageItem
		{
			public string Message;
			
			public MessageItem(string message)
			{
				this.Message = message;
			}
		}
		
		void Update()
		{
			// At most one message is dequeued per frame, so a burst of messages is drained over
			// several frames.
			if (MessageQueue.Count > 0)
			{
				OSXWebViewCallbackReceiver.MessageItem item = MessageQueue.Dequeue();
				
				if (item.Message.StartsWith("uniwebview://"))
				{
					// Remove the scheme: uniwebview://
					Dictionary<string, string> param = new Dictionary<string, string>();
					
					string query = item.Message.Replace("uniwebview://", string.Empty);
					int questionIndex = query.IndexOf("?");
					string path = questionIndex >= 0 ? query.Substring(0, questionIndex) : query;
					
					int startIndex = questionIndex >= 0 ? questionIndex + 1 : query.Length;
					
					if (startIndex < query.Length)
					{
						string paramString = query.Substring(startIndex, query.Length - startIndex);
						string[] kvpList = paramString.Split('&');
						
						foreach (string kvp in kvpList)
						{
							if (kvp.Length > 0)
							{
								// The value is all the text after the first '='. A repeated key keeps its last value.
								string[] parsedKvp = kvp.Split(new char[] { '=' }, 2);
								if (parsedKvp.Length < 2)
								{
									Debug.LogError("Mismatch in message KVP");
								}
								else
								{
									string value = WWW.UnEscapeURL(parsedKvp.Length > 1 ? parsedKvp[1] : string.Empty);
									
									param[parsedKvp[0]] = value;
								}
							}
						}
					}
					
					Content.WebViewMessage m = new Content.WebViewMessage(path, param);
					
					Content.WebViewManager watcher = GameObject.FindObjectOfType<Content.WebViewManager>();
					
					watcher.messageHandler.Handle(m);
				}
				else if (item.Message.StartsWith("jsCallback:"))
				{
					string message = item.Message.Replace("jsCallback:", string.Empty);
					
					TopBar.Instance.WebViewManager.OnEvalJavaScriptFinished(TopBar.Instance.WebViewManager.WebView, message);
				}
			}
		}
	}
}
