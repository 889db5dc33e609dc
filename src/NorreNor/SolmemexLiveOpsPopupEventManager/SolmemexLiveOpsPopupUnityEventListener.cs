/*
 * Internal callback contract: implementers receive two parameterless notifications, one per popup
 * button action.
 */
using UnityEngine;
using NorreNor;

namespace NorreNor.SolmemexLiveOpsPopupEventManager{
	internal interface SolmemexLiveOpsPopupUnityEventListener {
		void onPopupClick ();
		void onCancelPopupBtnClick ();
	}
}
