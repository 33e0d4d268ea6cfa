/*
 * Receives Android Java callbacks through the proxied interface and forwards each one as a
 * NativeMessage to the NativeManager singleton.
 */
using UnityEngine;

public class NativeMessageListener : AndroidJavaProxy
{
	public NativeMessageListener() : base("com.lannovia.common.NativeMessageListener") { }
	
	void onEventMessage(int type, int param1, int param2, string data)
	{
		NativeMessage message = new NativeMessage( (NativeMessageType)type, param1, param2, data );
		Singleton<NativeManager>.Instance.OnEventMessage( message );
	}
}
