using SimpleJSON;

/// <summary>
/// A message from the Android host: a code, two numbers and an extra string (itself JSON for some
/// codes). The host sends it as {"what":..,"arg1":..,"arg2":..,"extra":".."}.
/// </summary>
public class Message {
    public int what;
    public int arg1;
    public int arg2;
    public string extra;

    public static Message Obtain(string json) {
        JSONNode node = JSON.Parse(json);
        Message msg = new Message();
        msg.what = node["what"].AsInt;
        msg.arg1 = node["arg1"].AsInt;
        msg.arg2 = node["arg2"].AsInt;
        msg.extra = node["extra"].Value;
        return msg;
    }
}
