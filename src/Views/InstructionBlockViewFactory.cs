/*
 * Builds the on-canvas block for a new instruction. The public CreateInstructionBlockView asks
 * InstructionFactory for an Instruction, then dispatches on the instruction type to a per-type
 * builder. Every builder instantiates a prefab, binds it to the model and InstructionView, and
 * loads mode sprites. All builders except the loop builder then set background, ghost and icon
 * sprites. After that the background is sized, the block is parented under its InstructionView,
 * and PostFactoryInitialize runs last so attach points and colliders are set up on a fully
 * decorated block. AttachDefaultParameterView is a separate entry point that creates a parameter
 * block and assigns its parameter to an instruction.
 */
using UnityEngine;
using Managers;
using Model;

namespace Views {
    public class InstructionBlockViewFactory : Manager {

        /// <summary>
        /// The normal (not loop related) InstructionBlockView prefab.
        /// </summary>
        public GameObject InstructionBlockViewPrefab;

        /// <summary>
        /// The InstructionBlockView prefab for loop blocks.
        /// </summary>
        public GameObject LoopInstructionBlockViewPrefab;

        /// <summary>
        /// No initialisation needed.
        /// </summary>
        public override void Initialize()
        {
            
        }

        /// <summary>
        /// attachDefaultParameter is passed straight to InstructionFactory, which decides whether
        /// the new instruction starts with a default parameter.
        /// </summary>
        public InstructionBlockView CreateInstructionBlockView(InstructionView instructionView, InstructionType instructionType, bool attachDefaultParameter = true) {
            Instruction instruction = InstructionFactory.Instance.CreateInstruction(instructionType, attachDefaultParameter);
            InstructionBlockView view = CreateInstructionBlockWithInstruction(instructionView, instruction);
            // worldPositionStays true keeps the block's instantiated world position while making
            // it a child of the InstructionView object. The block's Position and Transform
            // overrides rely on this parent.
            view.transform.SetParent(instructionView.transform, true);
            // This runs after parenting and after SetBackgroundSize.
            view.PostFactoryInitialize();
            return view;
        }

        /// <summary>
        /// The new parameter block is placed under the canvas content with its local transform
        /// values kept. The instruction is then given the parameter object that the created view
        /// exposes.
        /// </summary>
        public void AttachDefaultParameterView(Instruction instruction, Parameter parameter)
        {
            ParameterBlockView view = AppManager.Instance.ParameterBlockViewFactory.CreateParameterBlockView(parameter);
            view.transform.SetParent(ProgrammingCanvas.Instance.Content.transform, false);
            instruction.Parameter = view.Parameter;
        }

        /// <summary>
        /// Create a set of views and attach the view-observer to the target instruction.
        /// <param name="view">the view of the instruction</param>
        /// <param name="instruction">the instruction from which the command will be derived</param>
        /// </summary>
        private InstructionBlockView CreateInstructionBlockWithInstruction(InstructionView view, Instruction instruction)
        {
            // Every InstructionType that reaches this method needs a case below. Otherwise
            // viewInstance stays null and the SetBackgroundSize call throws a
            // NullReferenceException.
            InstructionBlockView viewInstance = null;
            switch (instruction.InstructionTypeDefinition.InstructionType)
            {
                case InstructionType.Start:
                    viewInstance = CreateRunBlock(view, instruction);
                    break;
                case InstructionType.MotorPower:
                    viewInstance = CreateMotorPowerBlock(view, instruction);
                    break;
                case InstructionType.MotorOnFor:
                    viewInstance = CreateMotorOnForBlock(view, instruction);
                    break;
                case InstructionType.MotorOff:
                    viewInstance = CreateMotorStopBlock(view, instruction);
                    break;
                case InstructionType.MotorThisWay:
                case InstructionType.MotorThatWay:
                    viewInstance = CreateMotorDirectionBlock(view, instruction);
                    break;
                case InstructionType.Light:
                    viewInstance = CreateRGBBlock(view, instruction);
                    break;
                case InstructionType.PlaySound:
                    viewInstance = CreatePlaySoundBlock(view, instruction);
                    break;
                case InstructionType.Display:
                    viewInstance = CreateDisplayBlock(view, instruction);
                    break;
                case InstructionType.WaitFor:
                    viewInstance = CreateWaitForBlock(view, instruction);
                    break;
                case InstructionType.SendMessage:
                    viewInstance = CreateSendMessageBlock(view, instruction);
                    break;
                case InstructionType.StartOnMessage:
                    viewInstance = CreateStartOnMessageBlock(view, instruction);
                    break;
                case InstructionType.StartOnKeyPress:
                    // Key-press start instructions use the builder named
                    // CreateStartAsGroupMessageBlock.
                    viewInstance = CreateStartAsGroupMessageBlock(view, instruction);
                    break;
                case InstructionType.DisplayBackground:
                   viewInstance = CreateDisplayBackground(view, instruction);
                   break;
               case InstructionType.DisplayAdd:
                   viewInstance = CreateDisplayAdd(view, instruction);
                   break;
               case InstructionType.DisplayResize:
                   viewInstance = CreateDisplayResize(view, instruction);
                   break;
                case InstructionType.Repeat:
                    viewInstance = CreateLoopBlock(view, instruction);
                    break;
            }

            // Sizing happens only after a builder has assigned the block's background sprite.
            viewInstance.SetBackgroundSize();
            return viewInstance;
        }

        private InstructionBlockView CreateDisplayAdd(InstructionView instructionView, Instruction instruction)
        {
            InstructionBlockView view = CreateInstructionBlockView(instructionView, instruction);
            // The DecorateBlock flags are takesParameter and isRoundedAtLeftSide. Display-add
            // blocks take a parameter and have a square left side.
            DecorateBlock(view, GetBackgroundNameBasedOnType(instruction.InstructionTypeDefinition), true, false);
            // The initial icon comes from the instruction's current mode, so it matches a key in
            // ModeImages. Later mode changes swap it through UpdateIconImageFromMode.
            DecorateBlockIcon(view, instruction.Mode);
            return view;
        }

        private InstructionBlockView CreateDisplayResize(InstructionView instructionView, Instruction instruction)
        {
            InstructionBlockView view = CreateInstructionBlockView(instructionView, instruction);
            // Display-resize blocks have no parameter slot. Like display-add, their icon follows
            // the current mode.
            DecorateBlock(view, GetBackgroundNameBasedOnType(instruction.InstructionTypeDefinition), false, false);
            DecorateBlockIcon(view, instruction.Mode);
            return view;
        }

        private InstructionBlockView CreateDisplayBackground(InstructionView instructionView, Instruction instruction)
        {
           InstructionBlockView view = CreateInstructionBlockView(instructionView, instruction);
           DecorateBlock(view, GetBackgroundNameBasedOnType(instruction.InstructionTypeDefinition), true, false);
           // Display-background blocks take a parameter and always show the same icon.
           DecorateBlockIcon(view, "DisplayBackground");
            return view;
        }

        private InstructionBlockView CreateRunBlock(InstructionView instructionView, Instruction instruction)
        {
            InstructionBlockView view = CreateInstructionBlockView(instructionView, instruction);
            // Run blocks are rounded on the left and have no parameter slot, so they use the
            // "Start...Ghost" ghost sprite.
            DecorateBlock(view, GetBackgroundNameBasedOnType(instruction.InstructionTypeDefinition), false, true);
            DecorateBlockIcon(view, "Play");
            return view;
        }

        private InstructionBlockView CreateMotorPowerBlock(InstructionView instructionView, Instruction instruction)
        {
            InstructionBlockView view = CreateInstructionBlockView(instructionView, instruction);
            // Motor power and motor on-for blocks take a parameter; their icons differ.
            DecorateBlock(view, GetBackgroundNameBasedOnType(instruction.InstructionTypeDefinition), true, false);
            DecorateBlockIcon(view, "MotorSpeed");
            return view;
        }

        private InstructionBlockView CreateMotorOnForBlock(InstructionView instructionView, Instruction instruction)
        {
            InstructionBlockView view = CreateInstructionBlockView(instructionView, instruction);
            DecorateBlock(view, GetBackgroundNameBasedOnType(instruction.InstructionTypeDefinition), true, false);
            DecorateBlockIcon(view, "MotorTime");
            return view;
        }

        private InstructionBlockView CreateMotorStopBlock(InstructionView instructionView, Instruction instruction)
        {
            InstructionBlockView view = CreateInstructionBlockView(instructionView, instruction);
            // Motor stop blocks take no parameter.
            DecorateBlock(view, GetBackgroundNameBasedOnType(instruction.InstructionTypeDefinition), false, false);
            DecorateBlockIcon(view, "MotorStop");
            return view;
        }

        private InstructionBlockView CreateMotorDirectionBlock(InstructionView instructionView, Instruction instruction)
        {
            InstructionBlockView view = CreateInstructionBlockView(instructionView, instruction);
            DecorateBlock(view, GetBackgroundNameBasedOnType(instruction.InstructionTypeDefinition), false, false);
            // Both motor direction types share this builder. Their icon reflects the current
            // direction mode, which toggles on a single tap.
            DecorateBlockIcon(view, instruction.Mode);

            return view;
        }

        private InstructionBlockView CreateRGBBlock(InstructionView instructionView, Instruction instruction)
        {
            InstructionBlockView view = CreateInstructionBlockView(instructionView, instruction);
            DecorateBlock(view, GetBackgroundNameBasedOnType(instruction.InstructionTypeDefinition), true, false);
            DecorateBlockIcon(view, "RGBLight");
            return view;
        }

        private InstructionBlockView CreateSendMessageBlock(InstructionView instructionView, Instruction instruction)
        {
            InstructionBlockView view = CreateInstructionBlockView(instructionView, instruction);
            DecorateBlock(view, GetBackgroundNameBasedOnType(instruction.InstructionTypeDefinition), true, false);
            DecorateBlockIcon(view, "Envelope");
            return view;
        }

        private InstructionBlockView CreateStartOnMessageBlock(InstructionView instructionView, Instruction instruction) {
            InstructionBlockView view = CreateInstructionBlockView(instructionView, instruction);
            // Start-on-message blocks are both rounded on the left and able to take a parameter.
            DecorateBlock(view, GetBackgroundNameBasedOnType(instruction.InstructionTypeDefinition), true, true);
            DecorateBlockIcon(view, "Mailbox");
            return view;
        }

        private InstructionBlockView CreateStartAsGroupMessageBlock(InstructionView instructionView, Instruction instruction)
        {
            InstructionBlockView view = CreateInstructionBlockView(instructionView, instruction);
          // Key-press start blocks are rounded on the left and have no parameter slot. Their key
          // is typed into the block's input field instead.
          DecorateBlock(view, GetBackgroundNameBasedOnType(instruction.InstructionTypeDefinition), false, true);
            DecorateBlockIcon(view, "KeyboardKey");
            // Only key-press start blocks get a separate highlight icon.
            DecorateBlockIconHighlight(view, "KeyboardKeyPressed");
            return view;
        }

        private InstructionBlockView CreatePlaySoundBlock(InstructionView instructionView, Instruction instruction)
        {
            InstructionBlockView view = CreateInstructionBlockView(instructionView, instruction);
            DecorateBlock(view, GetBackgroundNameBasedOnType(instruction.InstructionTypeDefinition), true, false);
            DecorateBlockIcon(view, "Node");
            return view;
        }

        private InstructionBlockView CreateWaitForBlock(InstructionView instructionView, Instruction instruction)
        {
            InstructionBlockView view = CreateInstructionBlockView(instructionView, instruction);
            DecorateBlock(view, GetBackgroundNameBasedOnType(instruction.InstructionTypeDefinition), true, false);
            DecorateBlockIcon(view, "Hourglass");
            return view;
        }

        /// <summary>
        /// Create an InstructionBlockView for 'display' instruction
        /// </summary>
        private InstructionBlockView CreateDisplayBlock(InstructionView instructionView, Instruction instruction)
        {
            InstructionBlockView view = CreateInstructionBlockView(instructionView, instruction);
            DecorateBlock(view, GetBackgroundNameBasedOnType(instruction.InstructionTypeDefinition), true, false);
            DecorateBlockIcon(view, "Display");
            return view;
        }

        /// <summary>
        /// Create an InstructionBlockView for 'loop' instruction
        /// </summary>
        private InstructionBlockView CreateLoopBlock(InstructionView instructionView, Instruction instruction)
        {
            // The cast relies on the loop prefab carrying a LoopBlockView. If it does not, view is
            // null and AddIcon throws.
            LoopBlockView view = CreateInstructionBlockView(instructionView, instruction) as LoopBlockView;
            // Loop blocks get no DecorateBlock call. Their icon comes from the LoopBlockView
            // itself.
            view.AddIcon();
            // Right-side snapping is turned off for loop blocks.
            view.SetAllowRightSideSnap(false);
            return view;
        }

        /// <summary>
        /// Set the block icon based on the name.
        /// <param name="block">the block to decorate</param>
        /// <param name="iconName">the name of the icon</param>
        /// </summary>
        private void DecorateBlockIcon(BlockView block, string iconName)
        {
            // The current icon is set as well as the default icon, so the block shows the default
            // icon from the start.
            block.IconImageSprite = ApplicationSpriteManager.Instance.Load(iconName);
            block.CurrentIconImageSprite = block.IconImageSprite;
        }

        private void DecorateBlockIconHighlight(BlockView block, string iconName) {
            block.HighlightIconImageSprite = ApplicationSpriteManager.Instance.Load(iconName);
        }

        /// <summary>
        /// The instruction category picks the colour prefix of the background sprite names. For
        /// example, FlowControl gives "BlockYellow" and SmartDeviceOutput gives "BlockRed".
        /// </summary>
        private string GetBackgroundNameBasedOnType(InstructionTypeDefinition instructionTypeDefinition)
        {
            switch (instructionTypeDefinition.InstructionCategory)
            {
                case InstructionCategory.Start:
                    return "Start";
                case InstructionCategory.HardwareOutput:
                    return "BlockGreen";
                case InstructionCategory.SmartDeviceOutput:
                    return "BlockRed";
                case InstructionCategory.FlowControl:
                    return "BlockYellow";
                default:
                    return string.Empty;
            }
        }

        /// <summary>
        /// Instantiate the appropriate block view.
        /// </summary>
        /// <param name="instructionView">The instruction view that will hold a reference to the new block view.</param>
        /// <param name="instruction">The instruction that the block view represents. We derive the view type from this information.</param>
        /// <returns>Instance of the correct InstructionBlockView.</returns>
        private InstructionBlockView CreateInstructionBlockView(InstructionView instructionView, Instruction instruction)
        {
            // Repeat instructions use the loop prefab. Every other type uses the normal
            // instruction block prefab.
            GameObject gameObject;
            if (instruction.InstructionTypeDefinition.InstructionType == InstructionType.Repeat)
            {
                gameObject = Instantiate(LoopInstructionBlockViewPrefab);
            }
            else
            {
                gameObject = Instantiate(InstructionBlockViewPrefab);
            }
            // The GameObject is named after the instruction type, for example "Repeat IBV".
            gameObject.name = instruction.InstructionTypeDefinition.InstructionType + " IBV";

            InstructionBlockView view = gameObject.GetComponent<InstructionBlockView>();
            // The model's back reference is set before Initialize. Initialize must run before the
            // InstructionView setter below, because that setter reads view.Instruction to register
            // the InstructionView as an instruction listener.
            instruction.View = view;
            view.Initialize(instructionView, instruction);

            instructionView.InstructionBlockView = view;

            if (view.Instruction.Modes != null)
            {
                foreach (string mode in view.Instruction.Modes)
                {
                    // Each mode name is both the ModeImages key and the sprite name, which
                    // UpdateIconImageFromMode later looks up.
                    view.ModeImages.Add(mode, ApplicationSpriteManager.Instance.Load(mode));
                }
            }
            
            return view;
        }

        /// <summary>
        /// Set the background, background highlight and background liftup image of the block.
        /// </summary>
        /// <param name="block">The instruction block</param>
        /// <param name="withNamePrefix">The name to be used - this should omit "WithPar"/"WithoutPar" and "HighLight"</param>
        /// <param name="takesParameter">Whether instruction takes parameter.</param>
        /// <param name="isRoundedAtLeftSide">Whether it is rounded at left side.</param>
        private void DecorateBlock(BlockView block, string withNamePrefix, bool takesParameter, bool isRoundedAtLeftSide)
        {
            // Example: a HardwareOutput block with a parameter loads "BlockGreenWithPar",
            // "BlockGreenWithParHighLight" and "BlockGreenWithParLiftup".
            string withParOrNot = takesParameter ? "WithPar" : "WithoutPar";
            block.BackgroundImageSprite = ApplicationSpriteManager.Instance.Load(withNamePrefix + withParOrNot + "");
            block.BackgroundHighlightImageSprite = ApplicationSpriteManager.Instance.Load(withNamePrefix + withParOrNot + "HighLight");
            block.BackgroundLiftUpImageSprite = ApplicationSpriteManager.Instance.Load(withNamePrefix + withParOrNot + "Liftup");
            // The block starts out showing the plain background, not the highlight or lift-up
            // variant.
            block.CurrentBackgroundSprite = block.BackgroundImageSprite;

            // The ghost shape depends only on left-side rounding and the parameter slot. For
            // example, a rounded block with no parameter gets "StartWithoutParGhost", and a square
            // block with one gets "BlockWithParGhost".
            block.GhostSprite = isRoundedAtLeftSide ? ApplicationSpriteManager.Instance.Load("Start" + withParOrNot + "Ghost") : ApplicationSpriteManager.Instance.Load("Block" + withParOrNot + "Ghost");
        }
    }
}
