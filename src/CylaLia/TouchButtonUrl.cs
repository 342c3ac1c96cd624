using UnityEngine;

using CylaLia;

namespace CylaLia {
    public class TouchButtonUrl : MonoBehaviour
    {
	
		/// <summary>
		/// enter here the http url to open
		///   example https://play.google.com/store/apps/details?id=com.example.gingerbreadrun
		/// </summary> 
		public string buttonUrl = "https://play.google.com/store/apps/details?id=com.example.gingerbreadrun";
	
	
	
	
		/// <summary>
		/// Receives the controller's up message, so the URL opens on release over this button only,
		/// not on press.
		/// </summary>
		public void TouchOnUp(Vector3 screenPos) {
			Application.OpenURL(buttonUrl);
		}
	

    }

} // namespace
