/*
 * Keeps an in-memory log of the latest chat messages and notifies listeners through the static
 * OnReceiveMessage action each time one is added. Each Message stamps itself with the local hour
 * and minute when it is created.
 */
using System.Collections.Generic;
using UnityEngine;

public static class Chat {

    static List<Message> messages = new List<Message>();

    /// <summary>
    /// Starts as an empty lambda, so it can be invoked without a null check.
    /// </summary>
    public static System.Action<Message> OnReceiveMessage = message => { };

    public static void AddMessage(string id, string text, string lang, string login, string name, int level, int likes) {

        Message mes = new Message(id, text, lang, login, name, level, likes);

        messages.Add(mes);

        OnReceiveMessage(mes);

        // Trimming after the add and the notify keeps at most 100 messages, so the 101st pushes
        // out the oldest.
        if(messages.Count > 100) {
            messages.RemoveAt(0);
        }

    }

    /// <summary>
    /// Returns the live list rather than a copy, so callers see later additions and removals.
    /// </summary>
    public static List<Message> GetMessages() {

        return messages;

    }


    public class Message {


        public string id;
        public string text;
        public string lang;
        public string login;
        public string name;
        public string time;
        public int level;
        public int likes;

        public Message(string id, string text, string lang, string login, string name, int level, int likes) {

            this.id = id;
            this.text = text;
            this.lang = lang;
            this.login = login;
            this.name = name;
            this.level = level;
            this.likes = likes;
            // Example: 9:05 local time gives "09:05".
            this.time = System.DateTime.Now.Hour.ToString("00") + ":" + System.DateTime.Now.Minute.ToString("00");


        }
    }


}
