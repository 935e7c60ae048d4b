/*
 * Lists the string constants used as message types, keys and values in messages exchanged with the
 * web view content. Each group starts with a MessageType name, followed by the keys that message
 * carries and the values those keys accept. Both sides must use these exact strings, since an
 * edited literal stops a message from matching without any error.
 */
namespace Content
{
    public static class WebViewMessageDefinitions
    {
        public const string MessageTypeUpdateReturnURL = "UpdateReturnURL";
        public const string KeyReturnUrl = "URL";

        /// <summary>
        /// Button state uses two separate keys, one to enable and one to disable, rather than one
        /// key with a boolean value.
        /// </summary>
        public const string MessageTypeUpdateButtonState = "UpdateButtonState";
        public const string KeyButtonStateEnable = "EnableButton";
        public const string KeyButtonStateDisable = "DisableButton";

        public const string MessageTypeUpdateWebviewSize = "UpdateWebViewSize";
        public const string KeySize = "Size";
        public const string ValueSizeFull = "Full";
        public const string ValueSizeHalf = "Half";
        public const string ValueSizeThreeQuater = "Quarter";

        /// <summary>
        /// A media picker request names its media type with one of the two ValueMediaType
        /// constants. It also carries an X and Y position and an element identifier.
        /// </summary>
        public const string MessageTypeShowMediaPicker = "ShowMediaPicker";
        public const string KeyMediaPickerType = "Type";
        public const string ValueMediaTypeImage = "Image";
        public const string ValueMediaTypeVideo = "Video";
        public const string KeyMediaPickerPositionX = "PositionX";
        public const string KeyMediaPickerPositionY = "PositionY";
        public const string KeyMediaPickerIdentifier = "ElementID";

        public const string MessageTypeDeleteMedia = "DeleteMedia";
        public const string KeyMediaPath = "Path";

        public const string MessageTypeContentInteraction = "ContentInteraction";
        public const string KeyContentInteractionType = "InteractionType";
        public const string ValueContentInteractionClicked = "Clicked";

        /// <summary>
        /// These message types have no key constants; the type name alone identifies the message.
        /// </summary>
        public const string MessageTypeSDTDataPath = "ApplicationDataPath";
        public const string MessageTypeProjectDataPath = "ProjectDataPath";

        public const string MessageTypeSDTLoadProject = "LoadProject";
        public const string MessageTypeSDTLockedStatus = "LockedStatus";

        public const string MessageTypeLanguage = "Language";
        public const string KeyLanguageType = "Request";
        public const string ValueLanguage = "Current";

        public const string MessageTypeFormatAdorner = "FormatAdorner";
        public const string KeyFormatAdornerState = "State";
        public const string ValueFormatAdornerShow = "Show";
        public const string ValueFormatAdornerHide = "Hide";

        public const string MessageTypeAnalyticEvent = "AnalyticEvent";
        public const string KeyAnalyticEventEnter = "Entered";

        public const string MessageTypeExport = "Export";
        /// <summary>
        /// KeyExportType and KeyMediaPickerType share the string Type, so a handler can tell them
        /// apart only by the message type.
        /// </summary>
        public const string KeyExportType = "Type";
        public const string ValueExportTypeImage = "Image";
        public const string ValueExportTypePDF = "PDF";

        public const string MessageTypePlatform = "GetPlatform";
        public const string MessageTypeLobbySDTPreview = "LobbySDTPreview";

        public const string MessageTypePlayVideo = "PlayVideo";

        public const string MessageTypeAudioRecorded = "AudioRecorded";
        public const string MessageTypeAudioVolume = "AudioVolume";
        public const string KeyAudioData = "AudioData";
        public const string KeyAudioVolumeValue = "AudioVolumeValue";
        public const string KeyAudioSampleRate = "AudioSampleRate";
        public const string KeyIsLastAudioData = "IsLastAudioData";
        public const string KeyAudioNumOfBuffers = "AudioNumOfBuffers";

        /// <summary>
        /// Image capture and stopped video recording each carry their payload under a single data
        /// key.
        /// </summary>
        public const string MessageTypeCaptureImage = "CaptureImage";
        public const string KeyImageData = "ImageData";

        public const string MessageTypeStopVideoRecording = "StopVideoRecording";
        public const string KeyVideoData = "VideoData";
    }
}
