/*
 * Wraps PlayerPrefs so that every write without isLocal is also queued as a numbered SFSObject
 * record holding type, id, key and value. The queue is mirrored into PlayerPrefs "PrefsList" as an
 * XML list of JSON strings, reloaded in Awake, and sent one head record at a time through
 * Fox.Instance.SendPref until RemovePref drops that id. The static setters reach the lazily
 * created Instance, so the first queued write builds the object.
 */
using UnityEngine;
using System.Collections.Generic;
using Sfs2X.Entities.Data;
using System;
using System.Xml;
using System.IO;
using System.Xml.Serialization;

public class Prefs : MonoBehaviour
{
	private static Prefs Instance_ = null;

	public static Prefs Instance
	{
		get
		{
			if (Instance_==null)
			{
				GameObject obj = new GameObject("Prefs");
				Instance_=obj.AddComponent<Prefs>();
			}
			return Instance_;
		}
	}
	public List<SFSObject> prefs;

	private int id_;
	/// <summary>
	/// The setter stores the counter with isLocal true; the plain SetInt would bump id again and
	/// recurse through this setter.
	/// </summary>
	public int id
	{
		get
		{
			return id_;
		}
		set
		{
			id_=value;
			Prefs.SetInt("idPref",value,true);
		}
	}

	[SerializeField]
	List<string> prefsJsons=new List<string>();

	/// <summary>
	/// Rewrites the whole stored list on each add, so "PrefsList" matches the in-memory queue after
	/// this returns.
	/// </summary>
	public void AddPref(SFSObject pref)
	{
		lock(prefs)
		{
			prefs.Add(pref);

			XmlSerializer ser = new XmlSerializer(typeof(List<string>));
			StringWriter writer = new StringWriter();

			prefsJsons.Clear();
			foreach(SFSObject o in prefs)
			{
				prefsJsons.Add(o.ToJson());
			}
			
			ser.Serialize(writer,prefsJsons);
			PlayerPrefs.SetString("PrefsList",writer.ToString());
		}
	}

	public void RemovePref (int id)
	{
		lock(prefs)
		{
			SFSObject o = null;
			foreach(SFSObject Pref in prefs)
			{
				if (Pref.GetInt("id")==id)
				{
					o=Pref;
					break;
				}
			}
			if (o!=null)
			{
				prefs.Remove(o);
				// Zeroing timeOut lets Update send the next queued record on the very next frame
				// instead of waiting 30 seconds.
				timeOut=0;
				XmlSerializer ser = new XmlSerializer(typeof(List<string>));
				StringWriter writer = new StringWriter();
				prefsJsons.Clear();
				foreach(SFSObject obj in prefs)
				{
					prefsJsons.Add(obj.ToJson());
				}
				
				ser.Serialize(writer,prefsJsons);
				PlayerPrefs.SetString("PrefsList",writer.ToString());
				print("Remove Record: "+id);
			}
		}
	}

	public void Clear()
	{
		lock(prefs)
		{
			prefs.Clear();
			PlayerPrefs.SetString("PrefsList",string.Empty);
		}
	}
	
	void Awake()
	{
		DontDestroyOnLoad(gameObject);
		id = GetInt("idPref");
		prefs = new List<SFSObject>();
		string lists = GetString("PrefsList");
		// Clear stores an empty string, so an empty value is skipped rather than handed to the XML
		// deserializer.
		if (lists.Length>0)
		{
			XmlSerializer ser = new XmlSerializer(typeof(List<string>));
			XmlTextReader reader = new XmlTextReader ( new StringReader( lists  ) );
			reader.XmlResolver = null;
			List<string> savedJsons = ser.Deserialize(reader) as List<string> ;
			foreach(string s in savedJsons)
			{
				prefs.Add(SFSObject.NewFromJsonData(s)as SFSObject);
			}
		}
		print("Prefs Count:"+prefs.Count);
	}

	public float timeOut;
	void Start()
	{

	}

	void Update()
	{
		// Sends only the head record, repeating it every 30 seconds until RemovePref takes it off
		// the queue.
		if (Fox.Instance!=null&&Fox.isConnected&&Fox.isLogin&&prefs.Count>0)
		{
			if (UnityEngine.Time.time>timeOut)
			{
				timeOut=Time.time+30f;
				Fox.Instance.SendPref(prefs[0]);
				print("Send Record: "+prefs[0].GetInt("id"));
			}
		}
	}

	public static void SetInt(string key, int value)
	{
		PlayerPrefs.SetInt(key,value);

		SFSObject o = new SFSObject();

		o.PutUtfString("type","int");
		// Ids increase by one per write; each call also triggers AddPref's full rewrite of
		// "PrefsList".
		Instance.id++;
		o.PutInt("id",Instance.id);
		o.PutUtfString("key",key);
		o.PutInt("value",value);
		Instance.AddPref(o);
	}

	public static void SetInt(string key, int value, bool isLocal)
	{
		if (isLocal)
		{
			PlayerPrefs.SetInt(key,value);
		}
		else
		{
			SetInt(key,value);
		}
	}

	public static int GetInt(string key)
	{
		return PlayerPrefs.GetInt(key);
	}

	public static void SetString(string key, string value)
	{
		PlayerPrefs.SetString(key,value);
		
		SFSObject o = new SFSObject();
		
		o.PutUtfString("type","string");
		Instance.id++;
		o.PutInt("id",Instance.id);
		o.PutUtfString("key",key);
		o.PutUtfString("value",value);
		Instance.AddPref(o);
	}
	
	public static void SetString(string key, string value, bool isLocal)
	{
		if (isLocal)
		{
			PlayerPrefs.SetString(key,value);
		}
		else
		{
			SetString(key,value);
		}
	}
	
	public static string GetString(string key)
	{
		return PlayerPrefs.GetString(key);
	}

	public static void SetFloat(string key, float value)
	{
		PlayerPrefs.SetFloat(key,value);
		
		SFSObject o = new SFSObject();
		
		o.PutUtfString("type","float");
		Instance.id++;
		o.PutInt("id",Instance.id);
		o.PutUtfString("key",key);
		o.PutFloat("value",value);
		Instance.AddPref(o);
	}

	public static void SetFloat(string key, float value, bool isLocal)
	{
		if (isLocal)
		{
			PlayerPrefs.SetFloat(key,value);
		}
		else
		{
			SetFloat(key,value);
		}
	}

	public static float GetFloat(string key)
	{
		return PlayerPrefs.GetFloat(key);
	}

	/// <summary>
	/// Clears the queue first; the in-memory id counter keeps its value, so numbering continues
	/// after "idPref" is deleted.
	/// </summary>
	public static void DeleteAll()
	{
		Instance.Clear();
		PlayerPrefs.DeleteAll();
	}
}
