// Stand-in for the ad SDK's (Noah) C# interface that the object receiving the SDK's events implements.
// The SDK's native side delivers its events by method name through UnitySendMessage; the interface is how
// the stand-in finds that object. It declares only the event that the stand-in sends: OnConnect.
namespace NoahUnity
{
	public interface NoahHandlerInterface
	{
		/// <summary>The answer to Noah.Connect: a JSON object whose "result" ConvertResultState reads.</summary>
		void OnConnect(string arg);
	}
}
