/// <summary>
/// Receiver of native start, stop and event notifications that carry a type, two integers and text.
/// </summary>
public interface NativeEventListener
{
		void onStart ();

		void onStop ();

		void onNativeEvent (int type, int param1, int param2, string data);
}
