/*
 * Fetches the sheet named "current" through CloudConnectorCore and logs its rows as level-order
 * records. ParseData listens to the connector's processed-response event only while the component
 * is enabled. GetTable sends the request, and the reply arrives through that event. PrintTable
 * re-parses the connector's last stored response directly.
 */
using System.Collections.Generic;
using UnityEngine;

public class WebSheets : MonoBehaviour
{
    [System.Serializable]
    public struct LevelOrderStruct
    {
        public string order;
        public string id;
        public string levelBlueprint;
        public string reward;
        public string tutorialAtStart;
    }

    private string tableName = "current";

    //////// Subscribing and Unsubscribing //////// 

    void OnEnable()
    {
        CloudConnectorCore.processedResponseCallback.AddListener(ParseData);
    }
    void OnDisable()
    {
        CloudConnectorCore.processedResponseCallback.RemoveListener(ParseData);
    }

    //////// Methods called for testing //////// 

    [ContextMenu("Get table")]
    private void GetTable()
    {
        Debug.Log("<color=yellow>Getting levels from the Cloud.</color>");

        // Nothing is returned here; the reply comes back through processedResponseCallback into
        // ParseData.
        CloudConnectorCore.GetTable(tableName, false);
    }

    [ContextMenu("Print table")]
    private void PrintTable()
    {
        Debug.Log("<color=yellow>Printing levels from the Cloud.</color>");

        CloudConnectorCore.UnpackedResponse localListOfParsedData = CloudConnectorCore.TheUnpackedResponse;
        ParseData(localListOfParsedData.returnType, localListOfParsedData.objTypeNames, localListOfParsedData.jsonData);
    }

    //////// Methods called when data is retrieved ////////

    void ParseData(CloudConnectorCore.QueryType query, List<string> objTypeNames, List<string> jsonData)
    {
        // Logs every type or table name in the response before any filtering.
        for (int f = 0; f < objTypeNames.Count; f++)
        {
            Debug.Log("Data type/table: " + objTypeNames[f]);
        }

        // Only a getTable reply whose first name equals tableName is parsed. Other replies are
        // only logged by the loop above.
        if (query == CloudConnectorCore.QueryType.getTable && string.Compare(objTypeNames[0], tableName) == 0)
        {
            Debug.Log(jsonData[0]);
            // Only the first JSON string is parsed, as an array of rows.
            WebSheets.LevelOrderStruct[] returnedObj = GSFUJsonHelper.JsonArray<WebSheets.LevelOrderStruct>(jsonData[0]);

            // Builds one message with a count header followed by a block per row. For example, two
            // rows give "2 objects retrieved…" and then two blocks.
            string printstring = "<color=yellow>" + returnedObj.Length.ToString() + " objects retrieved from the cloud and parsed:</color>";
            for (int f = 0; f < returnedObj.Length; f++)
            {
                printstring += "\n \norder: " + returnedObj[f].order + "\nid: " + returnedObj[f].id + "\nlevelBlueprint: " + returnedObj[f].levelBlueprint + "\nreward: " + returnedObj[f].reward + "\ntutorialAtStart: " + returnedObj[f].tutorialAtStart + "\n";
            }
            Debug.Log(printstring);
        }
    }

}
