/*
 * Root UI element that sets the static Instance and initializes the palette and connection center
 * panels when InitializeFromAwake runs.
 */
using UnityEngine;

namespace UI
{
    public class PanelContainer : BaseUIElement
    {
        public GameObject PalettePanel;
        public GameObject ConnectionCenterPanel;
		public static PanelContainer Instance;

        public override void InitializeFromAwake()
        {
			Instance = this;
            InitializeElement(this.PalettePanel);
            InitializeElement(this.ConnectionCenterPanel);
        }
    }
}
