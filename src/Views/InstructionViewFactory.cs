using System;
using UnityEngine;
using Managers;
using Model;

namespace Views
{
	public class InstructionViewFactory : Manager
	{
		
		public override void Initialize()
		{
			
		}

        /// <summary>
        /// Create a view for a new instruction.
        /// </summary>
        /// <param name="instructionType">Instruction type for the new instruction object.</param>
        /// <returns>a new InstructionView object.</returns>
        public GameObject CreateView(InstructionType instructionType)
		{
			Type[] components = { typeof(RectTransform), typeof(InstructionView) };
			GameObject newObj = new GameObject(instructionType + " IV", components);
			RectTransform rect = newObj.GetComponent<RectTransform>();
			rect.pivot = Vector2.up;
	
			return newObj;
		}
	}
}
