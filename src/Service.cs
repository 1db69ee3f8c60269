using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Reflection;
using UnityEngine;
using MiniJSON;

/// <summary>
/// Backend link: Call queues requests, Update sends them one at a time, and results go back through
/// the callbacks stored with each request.
/// </summary>
public class Service : MonoBehaviour
{
	private class RequestContext
	{
		public string method;
		public Action<object> onOk;
		public object[] args;
		public Action<string, string> onError;
		public Action onServerError;
		public string response;
		public string error;
	}

	/// <summary> Deserialized Json attribute </summary>
	public class Required : Attribute {}
	/// <summary> General deserialization error </summary>
	public class DeserializationException : Exception
	{
		internal DeserializationException(string msg): base(msg) { }
	}

	/// <summary> Deserialization exception about required fields </summary>
	public class DeserializationConstraintException : Exception
	{
		internal DeserializationConstraintException(string msg): base(msg) { }
	}

	/// <summary>
	/// Shared by queued and unqueued sends and raised after each use, so each message in this
	/// session gets a new id.
	/// </summary>
	private int messageId;
    private bool isBlocked;
    private bool waitingForLocale;
	private Queue<RequestContext> queue = new Queue<RequestContext>();
	
	void Awake()
	{
	}

    void Update()
    {
        // isBlocked is the gate: it stays true from send until CallEx clears it, so at most one
        // queued request is in flight and the rest wait in order; waitingForLocale holds them too.
        if (!isBlocked && !waitingForLocale && queue.Count > 0)
        {
            isBlocked = true;
            RequestContext context = queue.Dequeue();
            StartCoroutine(CallEx(context));
        }
    }

    /// <summary>
    /// NOT WORKING well in current Service interface. Requests may races with event notifications.
    /// </summary>
    public void CallWithoutQueue(string method, object[] args)
    {
        StartCoroutine(CallWithoutQueueEx(method, args));
    }

    /// <summary>
    /// The request is sent but its response is never read, so callers get neither a result nor an
    /// error.
    /// </summary>
    private IEnumerator CallWithoutQueueEx(string method, object[] args)
    {
        List<object> parameters = new List<object>(args);
        Dictionary<string, object> message = new Dictionary<string, object>();
        message["id"] = this.messageId++;
        message["method"] = method;
        message["params"] = parameters;
        string json = MiniJSON.Json.Serialize(message);

        // Submit message
        Dictionary<string, string> headers = new Dictionary<string, string>();
        headers.Add("Content-Type", "application/json");
        headers.Add("X-Device-Type", SystemInfo.deviceModel);
        WWW www = new WWW(_.HttpsBackendUrl + "/game/index/apiVersion/" + _.apiVersion, Encoding.UTF8.GetBytes(json), headers);

        yield return www;
    }

    /// <summary>
    /// A null onError falls back to BackendError, which throws, so an unhandled backend error
    /// surfaces as ServerError and is not lost.
    /// </summary>
    public void Call(string method, Action<object> onOk, Action<string, string> onError, object[] args, Action onSrvError = null)
    {
        if (onError == null)
            onError = new Action<string, string>(BackendError);

        queue.Enqueue(new RequestContext {
            method = method,
            onOk = onOk,
            onError = onError,
            onServerError = onSrvError,
            args = args
        });
    }

    /// <summary>
    /// Sets waitingForLocale before the coroutine starts so Update sends nothing from the queue until
    /// the locale response has been handed to the callback.
    /// </summary>
    public void GetLocaleAndBundles(string platform, Action<object> callback)
    {
        waitingForLocale = true;
        StartCoroutine(GetLocaleAndBundlesEx(platform, callback));
    }

    private IEnumerator GetLocaleAndBundlesEx(string platform, Action<object> callback)
    {
        WWW www = new WWW(_.HttpsBackendUrl + "/game/localeAndBundles/platform/" + platform);

        yield return www;

        waitingForLocale = false;
        if (!String.IsNullOrEmpty(www.error))
            throw new ServerError(www.error, null);

        object deserializedJson = Json.Deserialize(www.text);
        callback(deserializedJson);
    }
	
	IEnumerator CallEx(RequestContext context)
	{
        Debug.Log("Call method " + context.method);

        List<object> parameters = new List<object>(context.args);
        Dictionary<string, object> message = new Dictionary<string, object>();
        message["id"] = this.messageId++;
        message["method"] = context.method;
        message["params"] = parameters;
        string json = MiniJSON.Json.Serialize(message);

        // Submit message
        Dictionary<string, string> headers = new Dictionary<string, string>();
        headers.Add("Content-Type", "application/json");
        headers.Add("X-Device-Type", SystemInfo.deviceModel);
        WWW www = new WWW(_.HttpsBackendUrl + "/game/index/apiVersion/" + _.apiVersion, Encoding.UTF8.GetBytes(json), headers);

		yield return www;

        // Process results
        if (www.error == null || www.error == String.Empty) {
			context.response = www.text;
        }
		else {
			context.error = www.error;
        }

        // Cleared before the callbacks run, because they may throw, and a throw after this point
        // would leave the queue stalled.
        isBlocked = false;
		ProcessResponseCallback(context);
	}

	void ProcessResponseCallback(RequestContext context)
	{
        bool requestFailed = !String.IsNullOrEmpty(context.error);

        if (!requestFailed) {
			// Deserialize json response
            object deserializedJson = Json.Deserialize(context.response);
			// Assumes the response is a JSON object; anything else fails this cast.
			Dictionary<string,object> json = (Dictionary<string,object>)deserializedJson;

			if (!json.ContainsKey("error")) {
                // Response successful, pass to client code.
                context.onOk((json["result"]));
			}
			else {
                // Response contains an error, build exception string and report back.
                IDictionary error = (IDictionary)json["error"];
                string msg = (string)error["message"];
                long code = (long)error["code"];

                // Code -32000 is handled as an unsupported API version; isBlocked stays set so no
                // further queued request is sent.
                if (code == -32000)
                {
                    isBlocked = true;

                    _.HandleUnsupportedApi();
                }
                else if (msg == "session superceded")
                {
                    SessionSupercededError();
                }
                else
                {
                    context.onError(context.method, msg);
                }
			}
		}
		else {
            Debug.LogWarning("<color=red>[Service] Connection error: " + context.error + "</color>");

            // Request failed, report back.
            throw new ServerError(context.error, context.onServerError);
		}
    }

    void SessionSupercededError()
    {
        throw new ServerError("You are already logged in.", null);
    }

    void BackendError(string method, string error)
    {
		string message = "Something gone wrong. Method: "+method+": "+error;
        throw new ServerError(message, null);
    }

    void RequestError(string method, string error)
    {
        string message = "Request failed: " + method + ": " + error;
        throw new ServerError(message, null);
    }


	/// <summary>
	/// Maps MiniJSON output to a typed value; numbers arrive as long or double, so each numeric
	/// branch checks for those.
	/// </summary>
	public static T Deserialize<T>(object d)
	{
		return (T)Deserialize(typeof(T), d);
	}

    /// <summary>
    /// Checks run in order: a null for a value type gives its default, then exact simple types, then
    /// null, then arrays and lists, then dictionaries and plain classes.
    /// </summary>
    public static object Deserialize(Type t, object d)
	{
		/** Simple types returned with hint of what
		  * exact numeric type is required.
		  **/
		if (t == typeof(object)) return d;
		if (d == null && t.IsValueType) return Activator.CreateInstance(t);
		
		if (t == typeof(decimal)) {
			return Convert.ToDecimal(d, System.Globalization.CultureInfo.InvariantCulture);
		}
		if (t == typeof(double)) {
			if (d is double || d is long) return d;
			else throw new DeserializationException("Cannot convert "+d.GetType()+" to "+t);
		}
		if (t == typeof(float)) {
			// Strings are also accepted for float, e.g. "1.5" becomes 1.5f.
			if (d is double || d is long) return Convert.ToSingle(d);
			else if (d is string) return Convert.ToSingle((string)d, System.Globalization.CultureInfo.InvariantCulture);
			else throw new DeserializationException("Cannot convert "+d.GetType()+" to "+t);
		}
		if (t == typeof(byte)) {
			// Convert throws OverflowException when the value does not fit, e.g. 300 as byte.
			if (d is long) return Convert.ToByte((long)d);
			else throw new DeserializationException("Cannot convert "+d.GetType()+" to "+t);
		}
		if (t == typeof(sbyte)) {
			if (d is long) return Convert.ToSByte((long)d);
			else throw new DeserializationException("Cannot convert "+d.GetType()+" to "+t);
		}
		if (t == typeof(short)) {
			if (d is long) return Convert.ToInt16((long)d);
			else throw new DeserializationException("Cannot convert "+d.GetType()+" to "+t);
		}
		if (t == typeof(ushort)) {
			if (d is long) return Convert.ToUInt16((long)d);
			else throw new DeserializationException("Cannot convert "+d.GetType()+" to "+t);
		}
		if (t == typeof(int)) {
			// Non-long input goes through ToString and int.TryParse, so "42" becomes 42, but 4.0
			// fails because its text is "4".
			if (d is long) return Convert.ToInt32((long)d);
			else {
				int tValue = 0;
				if (int.TryParse(d.ToString(), out tValue))
					return tValue;
					
				throw new DeserializationException("Cannot convert "+d.GetType()+" to "+t);
			}
		}
		if (t == typeof(uint)) {
			if (d is long) return Convert.ToUInt32((long)d);
			else throw new DeserializationException("Cannot convert "+d.GetType()+" to "+t);
		}
		if (t == typeof(long)) {
			if (d is long) return (long)d;
			else throw new DeserializationException("Cannot convert "+d.GetType()+" to "+t);
		}
		if (t == typeof(ulong)) {
			if (d is long) return Convert.ToUInt64((long)d);
			else throw new DeserializationException("Cannot convert "+d.GetType()+" to "+t);
		}
		if (t == typeof(string)) {
			if (d is string) return d;
			else if (d != null) return d.ToString();
			else return String.Empty;
		}
		if (t == typeof(bool)) {
			if (d is bool) return d;
			else throw new DeserializationException("Cannot convert "+d.GetType()+" to "+t);
		}

		/** If we reach this part with d == null and t does not derive
		 * from Container, there is nothing for us to do other than returning
		 * a default value.
		 **/
		if (d == null) {
			// Only reference types reach here; a null for a value type got its default above.
			if(t == typeof(bool)) return false; else return null;
		}

		if (t.IsArray) {
			if (d is IList) {
				IList list = (IList) d;
				Type elementType = t.GetElementType();
				Array array = Array.CreateInstance(elementType, list.Count);
				for (int i=0; i<list.Count; i++) {
                    object desObject = Deserialize(elementType, list[i]);
					array.SetValue(desObject,i);
				}
			
				return array;
			}
			else throw new DeserializationException("Cannot convert "+d.GetType()+" to "+t);
		}

		if (t == typeof(ArrayList)) {
			if (d is IList) {
				IList list = (IList) d;
				ArrayList array = new ArrayList();
				for (int i=0; i<list.Count; i++) {
                    object ol = Deserialize(typeof(object), list[i]);
					array.Add(ol);
				}

				return array;
			}
			else throw new DeserializationException("Cannot convert "+d.GetType()+" to "+t);
		}

		if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) {
			if (d is IList) {
				/** We have to return a list of x to the caller with x being specified
				 * by the generic parameter hidden behind t. So we use IList.Add to
				 * fill a list of the desired type.
				 **/
				IList list = (IList) d;
				Type genericType = t.GetGenericArguments()[0];
				IList genericList = (IList) Activator.CreateInstance(t);
				for (int i=0; i<list.Count; i++) {
                    object desObject = Deserialize(genericType, list[i]);
					genericList.Add(desObject);
				}

				return genericList;
			}
			else if (d is IDictionary && (d as IDictionary).Count == 0) { // empty dict '{}' can be deserialized as empty list '[]'
				IList emptyList = (IList) Activator.CreateInstance(t);
				return emptyList;
			}
			else throw new DeserializationException("Cannot convert "+d.GetType()+" to "+t);
		}

		if (t == typeof(Hashtable)) {
			Hashtable map = new Hashtable();
			IDictionary fields = (IDictionary)d;

			foreach (object key in fields.Keys) {
				object value = fields[key];
				map.Add(key.ToString(), value);
			}

			return map;
		}

		if (d is IDictionary) {
            IDictionary idict = (IDictionary)d;

            if (t.IsGenericType)
            {
                Type gt = t.GetGenericTypeDefinition();

                /** Special handling of generic dictionary. We can fill the dictionary directly
                 * because it only has serializable <x,y> arguments **/
                if (gt == typeof(Dictionary<,>))
                {
                    Type keyT = t.GetGenericArguments()[0];
                    // Only string keys are filled, because JSON object keys are strings; other key
                    // types fall through to the final throw.
                    if (keyT == typeof(string))
                    {
                        Type valueT = t.GetGenericArguments()[1];

                        IDictionary genDict = (IDictionary)Activator.CreateInstance(t);

                        foreach (string key in idict.Keys)
                        {
                            genDict.Add(key, Deserialize(valueT, idict[key]));
                        }

                        return genDict;
                    }
                }
            }
            else
            {
                // Needs a public parameterless constructor; only public fields are filled, and
                // missing ones keep their defaults unless marked Required.
                object obj = Activator.CreateInstance(t);
                FieldInfo[] fields = t.GetFields();

                for (int i = 0; i < fields.Length; i++)
                {
                    if (idict.Contains(fields[i].Name))
                    {
                        object fieldObj = Deserialize(fields[i].FieldType, idict[fields[i].Name]);
                        fields[i].SetValue(obj, fieldObj);
                    }
                    else if (Attribute.GetCustomAttribute(fields[i], typeof(Required)) != null)
                    {
                        throw new DeserializationConstraintException("Class " + t + " required field " + fields[i].Name + " cannot be defined.");
                    }
                }
            
                return obj;
            }
            
		}
		// assuming that all empty lists are really dictionaries
		else if (d is IList && (d as IList).Count == 0 && t.IsGenericType && t.GetGenericTypeDefinition() == typeof(Dictionary<,>))
		{
			IDictionary emptyDic = (IDictionary) Activator.CreateInstance(t);
			return emptyDic;
		}

        throw new DeserializationException("Cannot convert "+d.GetType() + " to " + t + " " + d);
	}
}
