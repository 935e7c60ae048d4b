/*
 * Receives capture-plugin callbacks as string-taking methods and forwards each one to the matching
 * handler on CaptureToolPane.Instance. Callbacks can also be queued as MessageItem entries and are
 * then dispatched from Update on the main loop.
 */
using Managers;
using System.Collections.Generic;
using UnityEngine;

namespace UI
{
    public class CaptureToolPluginCallbackReceiver : MonoBehaviour
    {
        private static CaptureToolPluginCallbackReceiver instance;

        public Queue<MessageItem> MessageQueue = new Queue<MessageItem>();


        public static CaptureToolPluginCallbackReceiver Instance {
            get {
                return instance;
            }
        }

        void Awake()
        {
            // The object is renamed to a fixed name so callbacks addressed by name can find it.
            gameObject.name = "CaptureToolPluginCallbackReceiver";
            instance = this;
        }

        public void OnImageRecorded(string path)
        {
            CaptureToolPane.Instance.OnImageRecorded(path);
        }

        public void OnVideoRecordingStart(string path)
        {
            CaptureToolPane.Instance.OnVideoRecordingStart(path);
        }

        public void OnVideoRecordingEnd(string path)
        {
            CaptureToolPane.Instance.OnVideoRecordingEnd(path);
        }

        public void OnMediaPickerCancel(string unused)
        {
            CaptureToolPane.Instance.OnMediaPickerAbortFail();
        }

        public void OnImageSelectedFromPicker(string path)
        {
            CaptureToolPane.Instance.OnImageSelectedFromPicker(path);
        }

        public void OnVideoSelectedFromPicker(string path)
        {
            CaptureToolPane.Instance.OnVideoSelectedFromPicker(path);
        }

        public struct MessageItem
        {
            public string Method;
            public string Parameter;

            public MessageItem(string method, string parameter)
            {
                Method = method;
                Parameter = parameter;
            }
        }

        void Update()
        {
            // At most one queued message is handled per frame, in arrival order.
            if (MessageQueue.Count > 0) {
                var item = MessageQueue.Dequeue();
                // Only the recording callbacks are dispatched from the queue; picker callbacks and
                // unknown names are dropped without effect.
                switch (item.Method) {
                    case "OnImageRecorded":
                        OnImageRecorded(item.Parameter);
                        break;
                    case "OnVideoRecordingStart":
                        OnVideoRecordingStart(item.Parameter);
                        break;
                    case "OnVideoRecordingEnd":
                        OnVideoRecordingEnd(item.Parameter);
                        break;
                    default:
                        break;
                }
            }
        }
    }
}
