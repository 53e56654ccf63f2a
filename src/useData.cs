/*
 * Flattens an array of JSON objects into colon-separated strings and logs each one. For every
 * object it joins all values in the order its Keys lists them and collects the value of any
 * instanceID or ItemID key. It then drops the trailing separator.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using LitJson;

public class useData : MonoBehaviour {
    public void Awake() {}

    // This is to convert the incoming Response to a string which you can later convert back to a JsonData Object or maintain as it is. 
    public void StoreDataAsStringData(JsonData[] jsonData, string sheetName)
    {
        List<string> listOfJsonByItemGained = new List<string>();
        List<string> listOfItemIDGained = new List<string>();

        string gin_rawData = string.Empty;
        string seperator = ":";

        foreach (JsonData obj in jsonData)
        {
            gin_rawData = string.Empty;
            ICollection<string> dataValuesFromGoogleSheet = obj.Keys;
            foreach (string sheetDataKey in dataValuesFromGoogleSheet)
            {
                if(sheetDataKey == "instanceID" || sheetDataKey == "ItemID") {
                    listOfItemIDGained.Add(obj[sheetDataKey].ToString());
                }

                // Values 7 and Sword, for example, build "7:Sword:", which is trimmed to "7:Sword"
                // below.
                gin_rawData += obj[sheetDataKey].ToString() + seperator;
            }

            gin_rawData = gin_rawData.Remove(gin_rawData.Length - 1);
            listOfJsonByItemGained.Add(gin_rawData);

            Debug.Log("COMPLETED RAW DATA : " + gin_rawData);
        }

    }

	public void DoSomethingWithTheData(JsonData[] ssObjects, string sheetName, System.Action<bool> callback){}
}
