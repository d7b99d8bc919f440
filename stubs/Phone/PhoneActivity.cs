// A plain stand-in for the phone app that hosts the game (the Android activity reached through
// UnityPlayer.currentActivity: ads, achievements, high scores, in-app billing), which cannot run
// here. It prints each message it gets and answers a purchase one frame later, unpaid unless a
// test sets AnswerPaid.
using UnityEngine;

namespace PhoneApp {
	public class PhoneActivity : AndroidJavaObject {
		// Only a test's own call may set it; EngineHost.Reset clears it.
		public static bool AnswerPaid;

		// The game calls Call("ToMobileNative", type, value), e.g. ("BILLING", "gold_pack_1").
		public override void Call(string methodName, params object[] args) {
			EngineHost.Print(("[phone] " + string.Join(" ", args)).TrimEnd());
			if (args.Length > 1 && "BILLING".Equals(args[0]))
				EngineHost.UnitySendMessage("GameManager", "FromNative", AnswerPaid ? "BILLING|" + args[1] : "BILLING|error");
		}
	}
}
