/*
 * Uploads local JSON data tables to the GameSparks backend. UpdateAll initialises the backend
 * wrapper, logs in with a custom ID, and then starts a coroutine that reads every .json file in
 * the project's DataTable folder. Only files whose name, without the extension, appears in
 * tableList are sent. Each one goes out as a CC_UpdateDataTable event, one after another.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;
using Zaltavik;


public class GameSparksDataUpdater : MonoBehaviour {

    [SerializeField]
    private List<string> tableList;

    void Awake () {
       GameObject allUpdateButton = GameObject.Find("UpdateAll");
       if(allUpdateButton) {
           UnityEngine.UI.Image Button = allUpdateButton.GetComponent<UnityEngine.UI.Image>();
           if(Button) {
               Button.color = Color.green;
           }
       }
    }

	void Start () {

        GameSparksUnity gsUnity = GetComponent<GameSparksUnity>();

        if (gsUnity)
        {
            // Applies the component's settings as a GameSparks preview and debug build; if this
            // object has no GameSparksUnity, nothing is configured here.
            GameSparksSettings.SetInstance(gsUnity.settings);
            GameSparksSettings.PreviewBuild = true;
            GameSparksSettings.DebugBuild = true;
        }
    }
	
    public void UpdateAll () {
       
        BackendAPIWrapper.Initialize();
        LoginWithCustomIDRequest login = new LoginWithCustomIDRequest();
        BackendAPIWrapper.LoginWithCustomID(login,(result) => {
            StartCoroutine(UpdateAllDataTable());
        });
    }

    IEnumerator UpdateAllDataTable(){
        string path = Application.dataPath + "/DataTable";
        var dirInfo = new DirectoryInfo(path);
        var files = dirInfo.GetFiles("*.json");
        foreach (var file in files) {
            string localPath = file.FullName;
            FileStream stream = file.OpenRead();
            StreamReader sReader = new StreamReader(stream);
            string jsonData = sReader.ReadToEnd();
            string tableName = Path.GetFileNameWithoutExtension(file.Name);

            // Find returns null when the name is absent, so unlisted files are read but not sent.
            string result = tableList.Find( x => x == tableName);
            if (!string.IsNullOrEmpty(result))
            {
                LogUtil.Info("[SSLog] Uploading table:" + tableName);
                // Waiting on SendRequest keeps the uploads sequential.
                yield return SendRequest(tableName, jsonData);
            }
        }
        yield return null;
    }


    IEnumerator SendRequest(string tableName,string jsonData){
        bool done = false;

        new LogEventRequest()
           .SetEventKey("CC_UpdateDataTable")
           .SetEventAttribute("data", jsonData)
           .SetEventAttribute("tableName", tableName)
           .Send((response) =>
           {

               if (response.HasErrors)
               {
                   Debug.LogError(response.Errors.ToString());
               }
               // Set on success and on error alike, so the wait ends as soon as any response
               // arrives.
               done = true;
           });

        yield return new WaitUntil(() => done == true);
    }
}
