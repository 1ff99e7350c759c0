// Stand-in for PlayMaker's global variables, written for this project: the globals hold
// "GlobalVolume", as the project's PlayMaker globals would. There are no FSMs here.
using System;

namespace HutongGames.PlayMaker {
	public class FsmFloat {
		public string Name;
		public float Value;
	}

	public class FsmVariables {
		public static FsmVariables GlobalVariables = new FsmVariables();
		FsmFloat[] floatVariables = { new FsmFloat { Name = "GlobalVolume", Value = 1f } };

		public FsmFloat FindFsmFloat(string name) {
			return Array.Find(floatVariables, variable => variable.Name == name);
		}
	}
}
