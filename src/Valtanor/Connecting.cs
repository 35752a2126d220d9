/*
 * Manages one process-wide "connecting" spinner dialog through static state. Create loads and
 * shows it unless one is already held. CloseDelay closes it, keeping it up briefly if it only just
 * appeared. Close hides it at once. The dialog's own MonoBehaviour runs the delayed-close
 * coroutines.
 */
using System.Collections;
using UnityEngine;

namespace Valtanor
{
	/// <summary>
    /// 转圈圈 Dialog 管理
	/// </summary>
	public static class Connecting
	{
		/// <summary>
		/// If CloseDelay runs less than this long after Create, it waits the full 0.4 s, not the
		/// remainder. A call 0.1 s in closes 0.4 s later; a call at 0.5 s closes at once.
		/// </summary>
		private const float DELAY_MIN = 0.4f;

		private static UIDialogBase UI;

		private static float _Time;
		
		public static void Create( string message, ResourceLoader resourceLoader, float destroy_t = -1)
        {
            if (UI != null) 
			{
                return;
            }
            _Time = Time.realtimeSinceStartup;
            resourceLoader.LoadAndNewUI("ConnectingDialog", (connectingObj) =>
            {
                connectingObj.GetComponent<UIDialogBase>().RemoveBackAction();
                UI = connectingObj.GetComponent<UIDialogBase>();
                if (destroy_t > 0 && UI != null) 
                {
                    UI.StartCoroutine(CloseDelay( destroy_t));
                }
            });
        }

        public static void CloseDelay() 
		{
            // Does nothing while the dialog is still loading, because UI is set only in the load
            // callback.
            if (UI == null) 
			{
                return;
            }

			var delay = Time.realtimeSinceStartup - _Time < DELAY_MIN ? DELAY_MIN : 0;

            UI.StartCoroutine(CloseDelay( delay ));
        }

        private static IEnumerator CloseDelay( float t)
        {
            yield return new WaitForSeconds( t );
            Close();
        }


        public static void Close()
        {
            if (UI != null) 
			{
                UI.DoClose();
                UI = null;
            }
        }
    }
}
