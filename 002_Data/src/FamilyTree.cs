/*
 * Singleton that loads the current user's family tree and draws it. Initialize requests the model
 * from the family tree API, wraps it in a PrimogenialCouple and runs CoupleTreeBuilder to assign
 * generations and family lines. It then lays out the records and lines. Build must finish before
 * Layout, because layout reads both values. IsInitializeEnd turns true only after all of this has
 * run inside the response callback, so callers can poll it.
 */
using System;
using Newtonsoft.Json;
using UniRx;
using UnityEngine;

public class FamilyTree : SingletonBehaviour<FamilyTree>
{
    [SerializeField] FamilyTreeLayout layout = new FamilyTreeLayout();
    private bool initEnd;

    public void Initialize()
    {
        GetFamilyTreeModel(model =>
        {
            var couple = new PrimogenialCouple(model);
            var builder = new CoupleTreeBuilder();
            builder.Build(couple);

            layout.Layout(couple);

            initEnd = true;
        });
    }

    void GetFamilyTreeModel(Action<FamilyTreeModel> callback)
    {
        // AddTo ties the request's subscription to this component's lifetime.
        Api.FamilyTreeApi.Index(SceneContext.userId.Value)
            .Done(callback)
            .AddTo(this);
    }

    void GetFamilyTreeModelStub(Action<FamilyTreeModel> callback)
    {
        var model = JsonConvert.DeserializeObject<FamilyTreeModel>(@"
{
  ""children"": [
    {
      ""bloodRelative"": {""isHead"": true, ""headGeneration"": 1, ""male"": true, ""avatarName"": ""pikachu"", ""playerName"": ""satoshi""},
      ""spouse"": {""isHead"": true, ""headGeneration"": 2, ""male"": false, ""avatarName"": ""poppo"", ""playerName"": ""shigeru""},
      ""children"": [
        {
          ""bloodRelative"": {""isHead"": true, ""headGeneration"": 3, ""male"": true, ""avatarName"": ""hitokage"", ""playerName"": ""satoshi""},
          ""spouse"": {""isHead"": false, ""headGeneration"": 0, ""male"": false, ""avatarName"": ""pigeon"", ""playerName"": ""shigeru""},
          ""children"": [
            {
              ""bloodRelative"": {""isHead"": true, ""headGeneration"": 4, ""male"": false, ""avatarName"": ""zenigame"", ""playerName"": ""satoshi""},
              ""spouse"": {""isHead"": false, ""headGeneration"": 0, ""male"": true, ""avatarName"": ""koratta"", ""playerName"": ""musashi""},
              ""children"": [
                {
                  ""bloodRelative"": {""isHead"": true, ""headGeneration"": 6, ""male"": false, ""avatarName"": ""fushigidane"", ""playerName"": ""satoshi""},
                  ""spouse"": {""isHead"": false, ""headGeneration"": 0, ""male"": true, ""avatarName"": ""sonance"", ""playerName"": ""musashi""},
                  ""children"": [
                    {
                      ""isAdopted"": true,
                      ""bloodRelative"": {""isHead"": true, ""headGeneration"": 10, ""male"": false, ""avatarName"": ""fushigidane"", ""playerName"": ""satoshi""},
                      ""spouse"": null,
                      ""children"": []
                    },
                    {
                      ""isAdopted"": true,
                      ""bloodRelative"": {""isHead"": true, ""headGeneration"": 11, ""male"": false, ""avatarName"": ""fushigidane"", ""playerName"": ""satoshi""},
                      ""spouse"": null,
                      ""children"": []
                    }
                  ]
                }
              ]
            }
          ]
        },
        {
          ""isAdopted"": true,
          ""bloodRelative"": {""isHead"": false, ""headGeneration"": 0, ""male"": true, ""avatarName"": ""Arathorn"", ""playerName"": ""satoshi""},
          ""spouse"": {""isHead"": false, ""headGeneration"": 0, ""male"": false, ""avatarName"": ""pigeon"", ""playerName"": ""shigeru""},
          ""children"": [
            {
              ""bloodRelative"": {""isHead"": true, ""headGeneration"": 5, ""male"": true, ""avatarName"": ""Aragorn"", ""playerName"": ""satoshi""},
              ""spouse"": null,
              ""children"": [
                {
                  ""isAdopted"": true,
                  ""bloodRelative"": {""isHead"": true, ""headGeneration"": 8, ""male"": true, ""avatarName"": ""Frodo"", ""playerName"": ""satoshi""},
                  ""spouse"": null,
                  ""children"": [
                  ]
                },
                {
                  ""isAdopted"": false,
                  ""bloodRelative"": {""isHead"": true, ""headGeneration"": 9, ""male"": true, ""avatarName"": ""Sam"", ""playerName"": ""satoshi""},
                  ""spouse"": null,
                  ""children"": [
                  ]
                }
              ]
            }
          ]
        }
      ]
    },
    {
      ""bloodRelative"": {""isHead"": false, ""headGeneration"": 0, ""male"": true, ""avatarName"": ""Arathorn"", ""playerName"": ""satoshi""},
      ""spouse"": {""isHead"": false, ""headGeneration"": 0, ""male"": false, ""avatarName"": ""pigeon"", ""playerName"": ""shigeru""},
      ""children"": [
        {
          ""bloodRelative"": {""isHead"": true, ""headGeneration"": 7, ""male"": true, ""avatarName"": ""Aragorn"", ""playerName"": ""satoshi""},
          ""spouse"": null,
          ""children"": []
        }
      ]
    }
  ]
}
");
        callback(model);
    }

    /// <summary>
    /// True once the tree has been built and laid out; it stays false if the request never
    /// completes.
    /// </summary>
    public bool IsInitializeEnd()
    {
        return this.initEnd;
    }
}
