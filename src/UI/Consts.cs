using UnityEngine;

namespace UI {
	/// <summary>
	/// Static Constant Value store for VPL Application
	/// </summary>
	public static class Consts {
		/// <summary>
		/// Golden Code storage key.
		/// </summary>
		public const string GoldenCodeStorageKey = "lastEnteredCode";

		/// <summary>
		/// Flag if the customer has accepted the FreeEULA
		/// </summary>
		public const string FreeEULAAcceptedStorageKey = "30dh5-sdfk23-asdf80as-2";

		/// <summary>
		/// Determines the Y location to start cropping from
		/// </summary>
		public const float CanvasCaptureY = 0.15625f;

		/// <summary>
		/// Determines the height to capture
		/// </summary>
		public const float CanvasCaptureYHeight = 0.765625f;

		/// <summary>
		/// The volume lerp take seconds.
		/// </summary>
		public const float VolumeLerpOverSeconds = 0.25f;

		/// <summary>
		/// The volume sample intervals.
		/// </summary>
		public const float VolumeIntervalInSeconds = 0.1f;

		/// <summary>
		/// Language storage key string
		/// </summary>
		public const string LanguageNameStorageKey = "LanguageName";
		public const string LanguageCodeStorageKey = "LanguageCode";

		public const string KeyStripsArray					= "Strips";
		public const string KeyStripObject					= "Strip";
		public const string KeyStripInstructions			= "Strip Instructions";
		public const string KeyLoopInnerInstructions		= "Loop Inner Instructions";
		public const string KeyDetachedParametersArray		= "DetachedParameters";
		public const string KeyDetachedParameterObject		= "DetachedParameter";
		public const string KeyCommentsArray				= "Comments";
		public const string KeyCommentObject				= "Comment";
		public const string KeyCommentValue					= "CommentValue";
		public const string KeyObjectPositionX				= "Strip Position X";
		public const string KeyObjectPositionY				= "Strip Position Y";
		public const string KeyBlockMode					= "Mode";
		public const string KeyPort							= "Port";
		public const string KeyInstructionObject			= "Instruction";
		public const string KeyParameterObject				= "Parameter";
		public const string KeyParameterType				= "ParameterType";
		public const string KeyInstructionType				= "InstructionType";
		public const string KeyInstructionOnKey				= "InstructionOnKey";
		public const string KeyParameterRawValue			= "RawValue";
		public const string KeyHardwarePortNumber			= "PortNumber";
		public const string KeyHardwarePortConnectorSide	= "ConnectorSide";

		/// <summary>
		/// Threshold before a sound sensor instruction is triggered.
		/// </summary>
		public const int VolumeTriggerThreshold = 8;

		/// <summary>
		/// Threshold before the distance sensor instruction is triggered.
		/// </summary>
		public const int DistanceSensorTriggerThreshold = 8;

		/// <summary>
		/// The z offset for the icon in sprite renderer cases.
		/// </summary>
		public const float IconSpriteRendererZOffset = 0.1f;

		/// <summary>
		/// The block push offset multiplier, increasing this also increases the distance 
		/// parameter blocks are pushed away from the attachment.
		/// </summary>
		public const float ParameterBlockPushOffsetMultiplier = 1.15f;

		/// <summary>
		/// The palette view smooth time.
		/// </summary>
		public const float PaletteViewSmoothTime = 0.5f;

		/// <summary>
		/// Frame count to wait after lifting up an instruction before trying to determin
		/// snap points
		/// </summary>
		public const int SnapFrameWaitDelay = 3;

		/// <summary>
		/// The touchkeyboard wating/waiting for response timeout.
		/// </summary>
		public const float TouchkeyboardWaitTimeout = 3f;

		/// <summary>
		/// The name of the user recorded sound.
		/// </summary>
		public const string UserRecordedSoundName = "21";

		/// <summary>
		/// The length of a game recording in seconds.
		/// </summary>
		public const int UserRecordingLength = 6;

		/// <summary>
		/// The default text value for a default parameter block
		/// </summary>
		public const string ParameterTextDefaultText = "abc";
		public const string ParameterIntegerDefaultText = "123";

		/// <summary>
		/// The block Modes
		/// </summary>
		public const string ModeDisplayAdd				= "DisplayAdd";
		public const string ModeDisplaySubtract			= "DisplaySubtract";
		public const string ModeDisplayDivide			= "DisplayDivide";
		public const string ModeDisplayMultiplication	= "DisplayMultiplication";
		public const string ModeDisplayFullSize			= "DisplayLarger";
		public const string ModeDisplayMediumSize		= "DisplaySmaller";
		public const string ModeDisplayClosed			= "DisplayHide";
		public const string ModeMotorLeft				= "MotorCounterClockwise";
		public const string ModeMotorRight				= "MotorClockwise";
		public const string ModeTiltLeft				= "TiltSensorLeft";
		public const string ModeTiltRight				= "TiltSensorRight";
		public const string ModeTiltBackward			= "TiltSensorBackward";
		public const string ModeTiltForward				= "TiltSensorForward";
		public const string ModeTiltNeutral				= "TiltSensorNeutral";
		public const string ModeTiltChange				= "TiltSensorChange";
		public const string ModeDistanceDefault			= "DistanceSensorDefault";
		public const string ModeDistanceCloser			= "DistanceSensorCloser";
		public const string ModeDistanceFurther			= "DistanceSensorFurther";
		public const string ModeDistanceChange			= "DistanceSensorChange";

		/// <summary>
		/// DPI limit after which 2x resources are used.
		/// </summary>
		public static float DPILimit2x = 200f;

		/// <summary>
		/// The block speed in seconds.
		/// </summary>
		public static float SnapSpeedInSeconds = 0.1f;

		/// <summary>
		/// The maximum number of hub connections.
		/// </summary>
		public static int MaximumNumberOfHubConnections = 1;

		/// <summary>
		/// The postfix of a Input Caret game object.
		/// </summary>
		public static string InputCaretPostFix = " Input Caret";

		/// <summary>
		/// The default name of a project, when no name was given.
		/// </summary>
		public static string DefaultProjectName = "WeDo";

		/// <summary>The lobby video filename for low-End Systems.</summary>
		public static string LobbyVideo = "lobby_video.mp4";

		/// <summary>The lobby video filename for Windows 7.</summary>
		public static string LobbyVideoWin7 = "lobby_video.avi";

		/// <summary>The lobby video movie texture AssetBundle name.</summary>
		public static string LobbyVideoMovieTextureBundle = "LobbyVideoForMovieTexture.unity3d";

		/// <summary>The lobby video movie texture AssetBundle name for Windows Store App.</summary>
		public static string LobbyVideoMovieTextureBundleWSA = "LobbyVideoForMovieTextureWSA.unity3d";

		// UI COLORS
		public static readonly Color LightGrayColor				= new Color32(228, 228, 228, 255);
		public static readonly Color DarkGrayColor				= new Color32(179, 179, 179, 255);
		public static readonly Color DarkerGrayColor			= new Color32(153, 153, 153, 255);
		public static readonly Color BlueColor					= new Color32( 41, 171, 226, 255);
		public static readonly Color LanguageSelectionBlueColor	= new Color32( 5,  140, 255, 255);
		public static readonly Color LightGreenColor			= new Color32(175, 223, 44,  255);

		public static readonly Color GrayTextColor				= new Color32(128, 128, 128, 255);
		public static readonly Color LightGrayTextColor 		= new Color32(179, 179, 179, 255);
		public static readonly Color DarkGrayTextColor 			= new Color32( 53,	53,	 53, 255);
		public static readonly Color BlueTextColor 				= new Color32( 43, 159, 217, 255);
		
		public static readonly Color WhiteColor = new Color32(255, 255, 255, 255);
		public static readonly Color BlackColor = new Color32(0,0,0, 255);

		// WAVEFORM COLORS
		public static readonly Color WaveformOutsideColor			   = new Color32(224, 224, 224, 255);
		public static readonly Color WaveformBackgroundColor		   = new Color32(  0,   0,   0,   0);
		public static readonly Color WaveformUserClipOrangeColor	   = new Color(251f/255f, 149f/255f, 0);

		// CAPTURE TOOL COLORS
		public static readonly Color CaptureToolLivePreviewBackgroundColor = new Color32(51, 51, 51, 255);

		// OTHER COLORS
		public static readonly Color LobbyButtonHighlightColor = new Color32(245, 245, 245, 255);
		public static readonly Color TransparentGrayColor	   = new Color32( 0, 0, 0, 102);
		
		/// <summary>
		/// Sound levels for the microphone volume.
		/// </summary>
		public static int SoundLevel(double PlaybackSound) {
			int soundState = 0;
			double soundLevel = PlaybackSound;

			if (soundLevel > -60) { soundState = 1; }
			if (soundLevel > -57) { soundState = 2; }
			if (soundLevel > -47) { soundState = 3; }
			if (soundLevel > -38) { soundState = 4; }
			if (soundLevel > -30) { soundState = 5; }
			if (soundLevel > -23) { soundState = 6; }
			if (soundLevel > -17) { soundState = 7; }
			if (soundLevel > -12) { soundState = 8; }
			if (soundLevel > -8) { soundState = 9; }
			if (soundLevel > -5) { soundState = 10; }

			return soundState;
		}

		/// <summary>
		/// The image name constants.
		/// </summary>
		public static class ImageName {
			public const string LobbyProjectNew		   = "lobby_project_new";
			public const string LobbyBackgroundLogo    = "lobbylogo";
			public const string LobbyBackgroundWatermark1  = "watermark1";
			public const string LobbyBackgroundWatermark2  = "watermark2";
			public const string LobbyBackgroundWatermark3  = "watermark3";
			public const string LobbyBackgroundWatermark4  = "watermark4";
			public const string LobbyProjectBackground = "LobbyProjectBackground";
			public const string LobbyProjectButtonBackground = "lobby_project_background";

			public const string LobbyInfoButton = "LobbyInfoButton";
			public const string LobbyInfoButtonSelected = "LobbyInfoButtonSelected";

			public const string LobbyButtonClose = "lobby_btn_close";
			public const string LobbyExpandButton= "lobby_btn_expand";
			public const string LobbyButtonDuplicate = "lobby_btn_duplicate";
			public const string LobbyVideoPreview = "videoPreview";
			public const string LobbyExitButton = "lobby_btn_exit";

			// Block color prefixes
			public const string BlockPrefixStart				= "Start";
			public const string BlockPrefixHardwareOutput		= "BlockGreen";
			public const string BlockPrefixSmarkDeviceOutput	= "BlockRed";
			public const string BlockPrefixFlowControl			= "BlockYellow";
			public const string LoopPrefix						= "Loop";
			public const string ParameterPrefixSmartDeviceInput	= "ParameterBlue";
			public const string ParameterPrefixUserInput		= "ParameterBlueWhite";
			public const string ParameterPrefixHardwareInput	= "ParameterOrange";
			
			// Block states
			public const string BlockStateWithParameter			= "WithPar";
			public const string BlockStateWithoutParameter		= "WithoutPar";

			// Block Keywords
			public const string BlockKeywordNormal				= "";
			public const string BlockKeywordHighlight			= "HighLight";
			public const string BlockKeywordLiftUp				= "Liftup";
			public const string PaletteKeyword					= "Palette";

			public const string DisplayBackgroundCornerTriangle		= "CornerTriangle";
			public const string DisplayBackgroundSelectedBackground	= "SelectedPics";
			public const string DisplayBackgroundUnselectedBackground = "UnselectedPics";
			public const string DisplayPlaybackStart				= "AudioPlay";
			public const string DisplayPlaybackStop					= "AudioStop";

			public const string ConnectDialogConnectedCheck			= "icn_check";
			public const string ConnectDialogConnectedDisconnect	= "icn_remove";
			public const string ConnectDialogDeviceBattery0			= "Battery0";
			public const string ConnectDialogDeviceBattery1			= "Battery1";
			public const string ConnectDialogDeviceBattery2			= "Battery2";
			public const string ConnectDialogDeviceBattery3			= "Battery3";
			public const string ConnectDialogDeviceBattery4			= "Battery4";


			public const string BlockIconRun						= "Play";
			public const string BubbleComment						= "BubbleComment";
			public const string BubbleCommentLiftUp					= "BubbleCommentLiftup";
			public const string BubbleCommentPalette				= "BubbleCommentPalette";
			public const string BlockIconMotorPower					= "MotorSpeed";
			public const string BlockIconMotorOnFor					= "MotorTime";
			public const string BlockIconMotorStop					= "MotorStop";
			public const string BlockIconMotorDirectionLeft			= "MotorCounterClockwise";
			public const string BlockIconMotorDirectionRight		= "MotorClockwise";
			public const string BlockIconRGB						= "RGBLight";
			public const string BlockIconSendMessage				= "Envelope";
			public const string BlockIconStartOnMessage				= "Mailbox";
			public const string BlockIconStartAsGroup				= "KeyboardKey";
			public const string BlockIconStartAsGroupHighlight		= "KeyboardKeyPressed";
			public const string BlockIconPlaySound					= "Node";
			public const string BlockIconDisplayBackground			= "DisplayBackground";
			public const string BlockIconLoopArrow					= "LoopWithoutParameter";
			public const string BlockIconWaitFor					= "Hourglass";
			public const string BlockIconDisplay					= "Display";
			public const string BlockIconDisplayAdd					= "DisplayAdd";
			public const string BlockIconDisplayDivide				= "DisplayDivide";
			public const string BlockIconDisplayMultiplication		= "DisplayMultiplication";
			public const string BlockIconDisplaySubtract			= "DisplaySubtract";
			public const string BlockIconDisplayLarger				= "DisplayLarger";
			public const string BlockIconDisplaySmaller				= "DisplaySmaller";
			public const string BlockIconDisplayHide				= "DisplayHide";
			public const string ParameterIconDistanceDefault		= "DistanceSensorDefault";
			public const string ParameterIconDistanceCloser			= "DistanceSensorCloser";
			public const string ParameterIconDistanceFurther		= "DistanceSensorFurther";
			public const string ParameterIconDistanceChange			= "DistanceSensorChange";
			public const string ParameterIconTiltLeft				= "TiltSensorLeft";
			public const string ParameterIconTiltRight				= "TiltSensorRight";
			public const string ParameterIconTiltBackward			= "TiltSensorBackward";
			public const string ParameterIconTiltForward			= "TiltSensorForward";
			public const string ParameterIconTiltNeutral			= "TiltSensorNeutral";
			public const string ParameterIconTiltChange				= "TiltSensorChange";
			public const string ParameterIconDisplayInput			= "DisplayInput";
			public const string ParameterIconRandomInput			= "Dice";
			public const string ParameterIconSoundSensor			= "SoundSensor";

			public const string GhostBlockPrefixRun					= "Start";
			public const string GhostBlockPrefixBlock				= "Block";
			public const string GhostBlockPrefixLoop				= "Loop";
			public const string GhostParameterPrefix				= "Parameter";
			public const string GhostPostfixKeyword					= "Ghost";

			public const string PortImageViewDistance				= "icn_small_distance";
			public const string PortImageViewMotor					= "icn_small_motor";
			public const string PortImageViewQuestionMark			= "Questionmark";
			public const string PortImageViewTiltNeutral			= "icn_small_tilt_neutral";
			public const string PortImageViewTiltDown				= "icn_small_tilt_down";
			public const string PortImageViewTiltUp					= "icn_small_tilt_up";
			public const string PortImageViewTiltLeft				= "icn_small_tilt_left";
			public const string PortImageViewTiltRight				= "icn_small_tilt_right";

			/// <summary>
			/// The connect hub dialog icon.
			/// </summary>
			public const string ConnectHubDialogIcon		= "dialog_connect_icon";

			/// <summary>
			/// The connect hub dialog icon background.
			/// </summary>
			public const string ConnectHubDialogIconBackground	= "dialog_connect_icon_background";

			/// <summary>
			/// The connect hub dialog refresh button normal.
			/// </summary>
			public const string ConnectHubDialogRefreshButtonNormal = "btn_reload_normal";

			/// <summary>
			/// The connect hub dialog refresh button pressed.
			/// </summary>
			public const string ConnectHubDialogRefreshButtonPressed = "btn_reload_pressed";

			public const string GenericDialogIconBackground		= "window_audio";
			public const string GenericDialogCloseIcon				= "btn_close_new";

			/// <summary>
			/// The audio recording dialog icon.
			/// </summary>
			public const string AudioRecordingDialogIcon		= "audio_recording_icon";

			/// <summary>
			/// The track recording dialog button record.
			/// </summary>
			public const string AudioRecordingButtonRecord			= "Record";

			/// <summary>
			/// The track recording dialog button on record.
			/// </summary>
			public const string AudioRecordingButtonOnRecord		= "OnRecord";

			/// <summary>
			/// The track recording dialog button playback.
			/// </summary>
			public const string AudioRecordingButtonPlayback		= "Playback";

			/// <summary>
			/// The track recording dialog button on playback.
			/// </summary>
			public const string AudioRecordingButtonOnPlayback		= "OnPlayback";

			/// <summary>
			/// The track recording dialog button on stop.
			/// </summary>
			public const string AudioRecordingButtonOnStop			= "StopPushed";

			/// <summary>
			/// The track recording dialog button stop.
			/// </summary>
			public const string AudioRecordingButtonStop			= "StopNormal";

			/// <summary>
			/// The track recording dialog slider left.
			/// </summary>
			public const string AudioRecordingSliderLeft			= "SliderHandleRight";

			/// <summary>
			/// The track recording dialog slider right.
			/// </summary>
			public const string AudioRecordingSliderRight			= "SliderHandleLeft";

			/// <summary>
			/// The hardware addressing cell background.
			/// </summary>
			public const string HardwareAddressingCellBackground	= "HWAddressingCellBackground";


			/// <summary>
			/// The image prefix hardware addressing index.
			/// </summary>
			public const string ImagePrefixHardwareAddressingIndex	= "hw_adr_";

			public const string HardwareAddressingIndex11			= "hw_adr_11";
			public const string HardwareAddressingIndex12			= "hw_adr_12";
			public const string HardwareAddressingIndex21			= "hw_adr_21";
			public const string HardwareAddressingIndex22			= "hw_adr_22";
			public const string HardwareAddressingIndex31			= "hw_adr_31";
			public const string HardwareAddressingIndex32			= "hw_adr_32";
			
			// PROGRAMMING SCREEN

			public const string ImagePrefixHubIndex				= "hub_index_";

			public const string PortImageHubIndex11				= "hub_index_11";
			public const string PortImageHubIndexHighlight11	= "hub_index_11_highlight";
			public const string PortImageHubIndex12				= "hub_index_12";
			public const string PortImageHubIndexHighLight12	= "hub_index_12_highlight";
			public const string PortImageHubIndex21				= "hub_index_21";
			public const string PortImageHubIndexHighLight21	= "hub_index_21_highlight";
			public const string PortImageHubIndex22				= "hub_index_22";
			public const string PortImageHubIndexHighLight22	= "hub_index_22_highlight";
			public const string PortImageHubIndex31				= "hub_index_31";
			public const string PortImageHubIndexHighLight31	= "hub_index_31_highlight";
			public const string PortImageHubIndex32				= "hub_index_32";
			public const string PortImageHubIndexHighLight32	= "hub_index_32_highlight";

			// KEYBOARD

			/// <summary>
			/// The keyboard add subtract normal.
			/// </summary>
			public const string KeyboardAddSubtractNormal			= "KeyboardAddSubtractNormal";

			/// <summary>
			/// The keyboard add subtract pushed.
			/// </summary>
			public const string KeyboardAddSubtractPushed			= "KeyboardAddSubtractPushed";

			/// <summary>
			/// The keyboard delete normal.
			/// </summary>
			public const string KeyboardDeleteNormal				= "KeyboardDeleteNormal";

			/// <summary>
			/// The keyboard delete pushed.
			/// </summary>
			public const string KeyboardDeletePushed				= "KeyboardDeletePushed";

			/// <summary>
			/// The keyboard dot normal.
			/// </summary>
			public const string KeyboardDotNormal					= "KeyboardDotNormal";

			/// <summary>
			/// The keyboard dot pushed.
			/// </summary>
			public const string KeyboardDotPushed					= "KeyboardDotPushed";

			/// <summary>
			/// The keyboard eight normal.
			/// </summary>
			public const string KeyboardEightNormal					= "KeyboardEightNormal";

			/// <summary>
			/// The keyboard eight pushed.
			/// </summary>
			public const string KeyboardEightPushed					= "KeyboardEightPushed";

			/// <summary>
			/// The keyboard five normal.
			/// </summary>
			public const string KeyboardFiveNormal					= "KeyboardFiveNormal";

			/// <summary>
			/// The keyboard five pushed.
			/// </summary>
			public const string KeyboardFivePushed					= "KeyboardFivePushed";

			/// <summary>
			/// The keyboard four normal.
			/// </summary>
			public const string KeyboardFourNormal					= "KeyboardFourNormal";

			/// <summary>
			/// The keyboard four pushed.
			/// </summary>
			public const string KeyboardFourPushed					= "KeyboardFourPushed";

			/// <summary>
			/// The keyboard nine normal.
			/// </summary>
			public const string KeyboardNineNormal					= "KeyboardNineNormal";

			/// <summary>
			/// The keyboard nine pushed.
			/// </summary>
			public const string KeyboardNinePushed					= "KeyboardNinePushed";

			/// <summary>
			/// The keyboard one normal.
			/// </summary>
			public const string KeyboardOneNormal					= "KeyboardOneNormal";

			/// <summary>
			/// The keyboard one pushed.
			/// </summary>
			public const string KeyboardOnePushed					= "KeyboardOnePushed";

			/// <summary>
			/// The keyboard seven normal.
			/// </summary>
			public const string KeyboardSevenNormal					= "KeyboardSevenNormal";

			/// <summary>
			/// The keyboard seven pushed.
			/// </summary>
			public const string KeyboardSevenPushed					= "KeyboardSevenPushed";

			/// <summary>
			/// The keyboard six normal.
			/// </summary>
			public const string KeyboardSixNormal					= "KeyboardSixNormal";

			/// <summary>
			/// The keyboard six pushed.
			/// </summary>
			public const string KeyboardSixPushed					= "KeyboardSixPushed";

			/// <summary>
			/// The keyboard three normal.
			/// </summary>
			public const string KeyboardThreeNormal					= "KeyboardThreeNormal";

			/// <summary>
			/// The keyboard three pushed.
			/// </summary>
			public const string KeyboardThreePushed					= "KeyboardThreePushed";

			/// <summary>
			/// The keyboard two normal.
			/// </summary>
			public const string KeyboardTwoNormal					= "KeyboardTwoNormal";

			/// <summary>
			/// The keyboard two pushed.
			/// </summary>
			public const string KeyboardTwoPushed					= "KeyboardTwoPushed";

			/// <summary>
			/// The keyboard zero normal.
			/// </summary>
			public const string KeyboardZeroNormal					= "KeyboardZeroNormal";

			/// <summary>
			/// The keyboard zero pushed.
			/// </summary>
			public const string KeyboardZeroPushed					= "KeyboardZeroPushed";
			
			/// <summary>
			/// The color picker color image key
			/// </summary>
			public const string ColorAdornerWhiteSelected			= "RGBAdornersWhitePushed";
			public const string ColorAdornerWhiteUnselected			= "RGBAdornersWhite";
			public const string ColorAdornerRedSelected				= "RGBAdornersRedPushed";
			public const string ColorAdornerRedUnselected			= "RGBAdornersRed";
			public const string ColorAdornerOrangeSelected			= "RGBAdornersOrangePushed";
			public const string ColorAdornerOrangeUnselected		= "RGBAdornersOrange";
			public const string ColorAdornerYellowSelected			= "RGBAdornersYellowPushed";
			public const string ColorAdornerYellowUnselected		= "RGBAdornersYellow";
			public const string ColorAdornerLimeGreenSelected		= "RGBAdornersLimeGreenPushed";
			public const string ColorAdornerLimeGreenUnselected		= "RGBAdornersLimeGreen";
			public const string ColorAdornerGreenSelected			= "RGBAdornersGreenPushed";
			public const string ColorAdornerGreenUnselected			= "RGBAdornersGreen";
			public const string ColorAdornerBlueSelected			= "RGBAdornersCyanPushed";
			public const string ColorAdornerBlueUnselected			= "RGBAdornersCyan";
			public const string ColorAdornerDarkBlueSelected		= "RGBAdornersDarkBluePushed";
			public const string ColorAdornerDarkBlueUnselected		= "RGBAdornersDarkBlue";
			public const string ColorAdornerPurpleSelected			= "RGBAdornersPurplePushed";
			public const string ColorAdornerPurpleUnselected		= "RGBAdornersPurple";
			public const string ColorAdornerMagentaSelected			= "RGBAdornersMagentaPushed";
			public const string ColorAdornerMagentaUnselected		= "RGBAdornersMagenta";
			public const string ColorAdornerBlackSelected			= "RGBAdornersBlackPushed";
			public const string ColorAdornerBlackUnselected			= "RGBAdornersBlack";
			
			// TopBar images

			/// <summary>
			/// The topbar button goto lobby.
			/// </summary>
			public const string TopbarButtonGotoLobby							= "TopBarHome";

			/// <summary>
			/// The topbar button topbar transparent.
			/// </summary>
			public const string WebViewCanvasBackground							= "TopBarWebBG_PointFiltering";

			/// <summary>
			/// The topbar divider indent
			/// </summary>
			public const string TopBarButtonDivider								= "DividerIndent_PointFiltering";

			/// <summary>
			/// The topbar sdt divider
			/// </summary>
			public const string TopBarSDTButtonDivider							= "TopBarButtonDivider_PointFiltering";

			/// <summary>
			/// The topbar button library.
			/// </summary>
			public const string TopbarButtonLibrary								= "TopBarBooks";

			/// <summary>
			/// The topbar button group background.
			/// </summary>
			public const string TopbarButtonGroupBackground						= "TopBarBG_PointFiltering";

			/// <summary>
			/// The topbar button group no submenu background.
			/// </summary>
			public const string TopbarButtonGroupNoSubMenuBackground			= "TopBarBG_PointFilteringNoSubMenu";

			/// <summary>
			/// The topbar button library sub button.
			/// </summary>
			public const string TopbarButtonLibrarySubButton					= "TopBarBookNormal";

			/// <summary>
			/// The topbar button library sub button active.
			/// </summary>
			public const string TopbarButtonLibrarySubButtonActive				= "TopBarBookActive";

			/// <summary>
			/// The topbar button model.
			/// </summary>
			public const string TopbarButtonModel								= "TopBarSettings";

			/// <summary>
			/// The topbar button model sub button1.
			/// </summary>
			public const string TopbarButtonModelSubButton1						= "TopBarBlockNormal";

			/// <summary>
			/// The topbar button model sub button1 active.
			/// </summary>
			public const string TopbarButtonModelSubButton1Active				= "TopBarBlockActive";

			/// <summary>
			/// The topbar button model sub button2.
			/// </summary>
			public const string TopbarButtonModelSubButton2						= "TopBarPlayNormal";

			/// <summary>
			/// The topbar button model sub button2 active.
			/// </summary>
			public const string TopbarButtonModelSubButton2Active				= "TopBarPlayActive";

			/// <summary>
			/// The topbar button capture tool.
			/// </summary>
			public const string TopbarButtonCaptureTool							= "TopBarCamera";

			/// <summary>
			/// The topbar button capture tool camera.
			/// </summary>
			public const string TopbarButtonCaptureToolCamera					= "capture_toggle_icn_picture";

			/// <summary>
			/// The captureTool camera button ON state.
			/// </summary>
			public const string TopbarButtonCaptureToolCameraOn					= "capture_toggle_icn_picture_on";

			/// <summary>
			/// The topbar button capture tool video.
			/// </summary>
			public const string TopbarButtonCaptureToolVideo					= "capture_toggle_icn_video";

			/// <summary>
			/// The captureTool video button ON state.
			/// </summary>
			public const string TopbarButtonCaptureToolVideoOn					= "capture_toggle_icn_video_on";

			/// <summary>
			/// The topbar button capture tool screenshot.
			/// </summary>
			public const string TopbarButtonCaptureToolScreenshot				= "capture_toggle_icn_screenshot";

			/// <summary>
			/// The captureTool screenshot button ON state.
			/// </summary>
			public const string TopbarButtonCaptureToolScreenshotOn				= "capture_toggle_icn_screenshot_on";

			/// <summary>
			/// The topbar button student documentation tool.
			/// </summary>
			public const string TopbarButtonStudentDocumentationTool			= "TopBarNote";

			/// <summary>
			/// The topbar button sdt add page.
			/// </summary>
			public const string TopbarButtonSDTAddPage							= "AddDefault";

			/// <summary>
			/// The topbar button sdt add page selected.
			/// </summary>
			public const string TopbarButtonSDTAddPageSelected					= "AddSelect";

			/// <summary>
			/// The topbar button sdt template.
			/// </summary>
			public const string TopbarButtonSDTTemplate							= "TabsDefault";

			/// <summary>
			/// The topbar button sdt template selected.
			/// </summary>
			public const string TopbarButtonSDTTemplateSelected					= "TabsSelect";

			/// <summary>
			/// The topbar button sdt delete page.
			/// </summary>
			public const string TopbarButtonSDTDeletePage						= "Remove";

			/// <summary>
			/// The topbar button sdt delete page selected.
			/// </summary>
			public const string TopbarButtonSDTDeletePageSelected				= "RemoveSelect";

			/// <summary>
			/// The topbar button sdt export.
			/// </summary>
			public const string TopbarButtonSDTExport							= "Export";

			/// <summary>
			/// The topbar button sdt export selected.
			/// </summary>
			public const string TopbarButtonSDTExportSelected					= "ExportSelect";

			/// <summary>
			/// The topbar button sdt locked.
			/// </summary>
			public const string TopbarButtonSDTLocked							= "Lock";

			/// <summary>
			/// The topbar button sdt unlocked.
			/// </summary>
			public const string TopbarButtonSDTUnlocked							= "Unlock";

			/// <summary>
			/// The background of the captureToolPane
			/// </summary>
			public const string BackgroundCaptureToolPane						= "capture_bg";

			/// <summary>
			/// The button which triggers the camera capture
			/// </summary>
			public const string ButtonCaptureImage								= "capture_trigger";

			/// <summary>
			/// the button for switching the camera
			/// </summary>
			public const string ButtonCameraFlipImage							= "capture_icn_flip";

			/// <summary>
			/// The displays the camera preview
			/// </summary>
			public const string ButtonCameraPreview								= "capture_toggle_selection";

			/// <summary>
			/// The image of the lastPictureBackground
			/// </summary>
			public const string BackgroundCaptureToolLastPreview				= "capture_preview_background";

			/// <summary>
			/// The topbar button display.
			/// </summary>
			public const string TopbarButtonDisplay								= "TopBarDisplay";

			/// <summary>
			/// The topbar button halt executation.
			/// </summary>
			public const string TopbarButtonHaltExecutation						= "TopBarStop";

			/// <summary>
			/// The topbar button help.
			/// </summary>
			public const string TopbarButtonHelp								= "TopBarHelp";


			// Lobby images

			/// <summary>
			/// The startup logo.
			/// </summary>
			public static string StartupLogo									= "startupLogo";

			/// <summary>
			/// The startup golden code submit button.
			/// </summary>
			public static string StartupGoldenCodeSubmitButton					= "StartupSubmitButton";

			/// <summary>Startup golden code approved.</summary>
			public static string StartupGoldenCodeApprove						= "GoldenCodeFieldGreen";

			/// <summary>The startup golden code invalid.</summary>
			public static string StartupGoldenCodeInvalid						= "GoldenCodeFieldRed";

			/// <summary>The startup status icon approve.</summary>
			public static string StartupStatusIconApprove						= "StartupStatusIconApprove";

			/// <summary>The startup status icon invalid.</summary>
			public static string StartupStatusIconInvalid						= "StartupStatusIconInvalid";

			/// <summary>Connect panel sprite asset name.</summary>
			public static string ConnectPanelIcon								= "hubPlus";

			/// <summary>Record panel sprite asset name.</summary>
			public static string RecordPanelIcon								= "microphone";

			/// <summary>Shared input field.</summary>
			public static string CommonInputField								= "input_field_background";
			
		}

		/// <summary>
		/// Sorting order layers.
		/// </summary>
		public enum SortingOrder
		{
			Canvas = 0,
			Views,
			Palette
		}
	}
}
