/// <summary>
/// A logging hook whose Log method takes a message and does nothing.
/// </summary>
public class Logger {
	
	static public void Log(string _text){
	}
}
