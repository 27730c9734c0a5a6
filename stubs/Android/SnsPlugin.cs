// Stand-in for the native side of jp.epics.sns.SnsPlugin, the Android share plugin behind SnsObject. There is no
// share sheet here: it keeps and logs what it was asked to share.
using System.Collections.Generic;
using UnityEngine;

namespace jp.epics.sns
{
    public class SnsPlugin
    {
        readonly List<string> shared = new List<string>();

        public void Init(string gameObjectName)
        {
            Debug.Log("SnsPlugin Init: " + gameObjectName);
        }

        public void Destroy()
        {
        }

        public void Share(string json)
        {
            shared.Add(json);
            Debug.Log("SnsPlugin Share: " + json);
        }
    }
}
