using UnityEngine;
using Model;
using Hardware;
using Views.Ghosts;
using Messaging;

namespace Views 
{
    public class InstructionView : MonoBehaviour, IInstructionListener, IInstructionView
    {
        /// <summary>
        /// The associated instruction block view that holds the visual blocks representing this instruction.
        /// </summary>
        protected InstructionBlockView instructionBlockView;

        private ParameterBlockView parameterBlockView;

        #region Views

        /// <summary>
        /// Becomes the InstructionBlockView that matches the view to the model.
        /// </summary>
        /// <value>The instruction block view that matches the Instruction which Instruction value we refect.</value>
        public InstructionBlockView InstructionBlockView
        {
            get
            {
                return instructionBlockView;
            }
            set
            {
                if (instructionBlockView != null)
                {
                    instructionBlockView.Instruction.UnregisterInstructionListener(this);
                }

                instructionBlockView = value;

                if (instructionBlockView != null)
                {
                    instructionBlockView.Instruction.RegisterInstructionListener(this);
                }
            }
        }

		public ParameterBlockView ParameterBlockView
		{
			get
			{
				return parameterBlockView;
			}
			set
			{
				parameterBlockView = value;
			}
		}

        #endregion

        /// <summary>
        /// Return the total length (in content coordinates) of the instruction strip that starts at the instruction represented by this view.
        /// </summary>
        /// <returns>the total width of the instruction strip.</returns>
        public float TotalVisualSizeX()
        {
            Instruction instruction = instructionBlockView.Instruction;
            float total = instruction.View.OwnVisualSizeX;
            while (instruction.NextInstruction != null)
            {
                instruction = instruction.NextInstruction as Instruction;
                total += instruction.View.OwnVisualSizeX;
            }

            return total;
        }

        /// <summary>
        /// Return the ghost associated with the strip that starts with this instruction.
        /// </summary>
        /// <returns>the ghost associated with the instruction.</returns>
        public GhostView GetGhostRepresentation()
        {
            InstructionBlockView.UpdateGhostPosition();

            foreach(var instruction in InstructionBlockView.Instruction.GetAllInstructionsInStrip())
            {
                if (instruction.View != InstructionBlockView)
                {
                    instruction.View.UpdateGhostPosition();
                }
            }

            return InstructionBlockView.Ghost;
        }

        private void SetLiftup(Instruction instruction, bool lift)
        {
            instruction.View.SetLiftup(lift);
            if (instruction.Parameter != null)
            {
                instruction.Parameter.View.SetLiftup(lift);
            }
        }

        public void LiftStrip(bool lift)
        {
            LiftUpRecursive(InstructionBlockView.Instruction, lift);
        }

        private void LiftUpRecursive(Instruction instruction, bool lift)
        {
            SetLiftup(instruction, lift);
            
            if (instruction.IsLoop() && !(instruction as LoopInstruction).IsEmpty())
            {
                LiftUpRecursive((instruction as LoopInstruction).LeftMostInstructionInsideLoop, lift);
            }
            if (instruction.NextInstruction != null)
            {
                LiftUpRecursive(instruction.NextInstruction as Instruction, lift);
            }
        }

        /// <summary>
        /// React to start of the execution of an instruction.
        /// </summary>
        /// <param name="instruction">The Instruction </param>
	    public void InstructionDidBeginExecution(Instruction instruction)
	    {
            if (InstructionBlockView != null)
            {
                InstructionBlockView.SetHighlight(true);
            }
			if (ParameterBlockView != null)
			{
				ParameterBlockView.SetHighlight(true);
			}
	    }
        
        /// <summary>
        /// React to end of the execution of an instruction.
        /// </summary>
        /// <param name="instruction">The Instruction </param>
        public void InstructionDidEndExecution(Instruction instruction)
        {
            if (InstructionBlockView != null)
            {
                InstructionBlockView.SetHighlight(false);
            }
			if (ParameterBlockView != null)
			{
				ParameterBlockView.SetHighlight(false);
			}
        }

        public void DidChangePort(HardwarePort port)
        {
            if (InstructionBlockView.HardwareAddressingView != null)
            {
                if (port == null)
                {
                    InstructionBlockView.HardwareAddressingView.gameObject.SetActive(false);
                    NotificationCenter.Instance.OnHardwareAddressingViewChange(new NotificationCenter.HardwareAddressingViewChangeEventArgs(false));
                }
                else
                {
                    InstructionBlockView.HardwareAddressingView.Port = port;
                }
            }
        }

        public void DidChangeMode(string mode)
        {
            InstructionBlockView.UpdateIconImageFromMode(mode);
        }
    }
}
