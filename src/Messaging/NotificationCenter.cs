using System;
using Model;
using Hardware;

namespace Messaging
{
    public class NotificationCenter
    { 

		// Plugin callbacks

		// There is one connect/disconnect event per port/device. Can handle events here
        public event EventHandler<PortChangeEventArgs> PortChangeNotification;

        public void OnPortChangeNotification(PortChangeEventArgs e)
        {
            EventHandler<PortChangeEventArgs> handler = PortChangeNotification;
            if (handler != null) {
                handler (this, e);
            }
        }

        #region Legacy NotificationCenter

        private static NotificationCenter instance;

        // notification for display pane updates
        public event EventHandler DisplayPaneModelChangeNotification;

        // An event to send when program execution is started; currently, a program is considered executing as
        //      soon as the 1st instruction is about to be executed
        public event EventHandler ExecutionWasStarted;

        // An event to send when program execution is explicitly stopped or when an instruction requests evnet execution
        //      to be completely stopped
        public event EventHandler ExecutionWasStopped;

        // An event to send when a particular instruction is started (and before instruction execution has actually begun)
        public event EventHandler InstructionExecutionWasStarted;

        // An event to send when a particular instruction has had its execution finished
        public event EventHandler InstructionExecutionWasStopped;

        // An event to send when program execution has not yet been started OR has been either been explicitly stopped or comes to 
        //      a natural end due ot lack of instruction or instruction having terminated execution explicitly
        public event EventHandler ProgramDidStopRunning;

        // notification for display pane updates
        public event EventHandler<DisplayPaneViewChangeEventArgs> DisplayPaneViewChangeNotification;

        // notification for hardware updates
        public event EventHandler<HardwareAddressingViewChangeEventArgs> HardwareAddressingViewChangeNotification;

        public event EventHandler<ExecutionStoppedForStripEventArgs> ExecutionWasStoppedForStrip;

        private NotificationCenter ()
        {
			//Constructor private due to singleton, nothing to see here, move along
        }

        public static NotificationCenter Instance {
            get {
                if (instance == null) {
                    instance = new NotificationCenter ();
                }
                return instance;
            }
        }

        public void OnDisplayPaneModelChangeNotification (EventArgs e)
        {
            EventHandler handler = DisplayPaneModelChangeNotification;         
            if (handler != null) {
                handler (this, e);
            }
        }

        public void OnExecutionWasStarted (EventArgs e)
        {
            EventHandler handler = ExecutionWasStarted;         
            if (handler != null) {
                handler (this, e);
            }      
        }
        public void OnExecutionWasStopped (EventArgs e)
        {
            EventHandler handler = ExecutionWasStopped;         
            if (handler != null) {
                handler (this, e);
            }
        }

        public void OnInstructionExecutionWasStarted (EventArgs e)
        {
            EventHandler handler = InstructionExecutionWasStarted;         
            if (handler != null) {
                handler (this, e);
            }      
        }
        public void OnInstructionExecutionWasStopped (EventArgs e)
        {
            EventHandler handler = InstructionExecutionWasStopped;         
            if (handler != null) {
                handler (this, e);
            }
        }

        public void OnProgramDidStopRunning (EventArgs e)
        {
            EventHandler handler = ProgramDidStopRunning;         
            if (handler != null) {
                handler (this, e);
            }
        }

        public void OnDisplayPaneViewChangeNotification(DisplayPaneViewChangeEventArgs e)
        {
            if (DisplayPaneViewChangeNotification != null)
            {
                DisplayPaneViewChangeNotification(this, e);
            }
        }
        public void OnHardwareAddressingViewChange(HardwareAddressingViewChangeEventArgs e)
        {
            if (HardwareAddressingViewChangeNotification != null)
            {
                HardwareAddressingViewChangeNotification(this, e);
            }
        }

        public void OnExecutionWasStoppedForStrip(ExecutionStoppedForStripEventArgs e)
        {
            if (ExecutionWasStoppedForStrip != null)
            {
                ExecutionWasStoppedForStrip(this, e);
            }
        }

        #endregion


        #region Legacy NotificationCenter classes

        #region Notifications

        public class DisplayPaneViewChangeEventArgs : EventArgs
        {
            public DisplayPaneViewChangeEventArgs (bool visible)
            {
                IsVisible = visible;
            }

            public bool IsVisible { get; set; }
        }
        #endregion
        #region Notifications

        public class HardwareAddressingViewChangeEventArgs : EventArgs
        {
            public HardwareAddressingViewChangeEventArgs (bool enabled)
            {
                IsEnabled = enabled;
            }

            public bool IsEnabled { get; set; }
        }

        public class ExecutionStoppedForStripEventArgs : EventArgs
        {
            public ExecutionStoppedForStripEventArgs(IInstruction instruction)
            {
                InstructionForStoppedStrip = instruction;
            }

            public IInstruction InstructionForStoppedStrip { get; set; }
        }
        #endregion

        public class PortChangeEventArgs : EventArgs
        {
            public HardwarePort HardwarePort;

            public PortChangeEventArgs(HardwarePort hardwarePort)
            {
                HardwarePort = hardwarePort;
            }
        }
        #endregion
    }
}
