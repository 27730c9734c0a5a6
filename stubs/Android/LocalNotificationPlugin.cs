// Stand-in for the native side of jp.epics.localNotification.LocalNotificationPlugin, the Android plugin behind
// LocalNotify. There is no notification bar or speaker here: it keeps and logs what it was asked. A notification is
// posted (logged) on the frame loop once this machine's clock reaches its unix time; play and stop log the sound file.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace jp.epics.localNotification
{
    public class LocalNotificationPlugin
    {
        class Notification
        {
            public long time;
            public int id;
            public string ticker, title, body, sound;
        }

        readonly List<Notification> pending = new List<Notification>();
        string playing;
        bool listening;

        public void Init(string gameObjectName)
        {
            Debug.Log("LocalNotificationPlugin Init: " + gameObjectName);
            if (!listening) Engine.onFrame += Post;
            listening = true;
        }

        public void Destroy()
        {
            if (listening) Engine.onFrame -= Post;
            listening = false;
        }

        public void sendNotification(long unixTime, int id, string ticker, string title, string body, string sound)
        {
            pending.RemoveAll(n => n.id == id);
            pending.Add(new Notification { time = unixTime, id = id, ticker = ticker, title = title, body = body, sound = sound });
            Debug.Log("LocalNotificationPlugin scheduled #" + id + " at " + unixTime + ": " + title);
        }

        public void clearNotification(int id)
        {
            if (pending.RemoveAll(n => n.id == id) > 0) Debug.Log("LocalNotificationPlugin cleared #" + id);
        }

        void Post()
        {
            long now = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
            foreach (Notification n in pending.Where(n => n.time <= now).ToArray())
            {
                pending.Remove(n);
                Debug.Log("LocalNotificationPlugin posted #" + n.id + ": " + n.title + " / " + n.body + (string.IsNullOrEmpty(n.sound) ? "" : " (sound " + n.sound + ")"));
            }
        }

        public void play(string soundPath)
        {
            playing = soundPath;
            Debug.Log("LocalNotificationPlugin play " + soundPath);
        }

        public void stop()
        {
            Debug.Log("LocalNotificationPlugin stop " + (playing ?? "(nothing playing)"));
            playing = null;
        }
    }
}
