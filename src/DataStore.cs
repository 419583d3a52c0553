using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.Serialization;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using UnityEngine;

/// <summary>
/// Save files as plain JSON in Application.persistentDataPath, one "name.json" a file. Called from
/// pool threads and the main thread, so every file access holds fileLock.
/// </summary>
public static class DataStore
{
    const string metaPlayName = "MetaPlay";
    static readonly object fileLock = new object();
    static readonly JsonSerializerSettings settings = new JsonSerializerSettings
    {
        ContractResolver = new FieldResolver(),
        Formatting = Formatting.Indented
    };

    /// <summary>
    /// [Serializable] classes keep their fields, private ones included; a class without a
    /// parameterless constructor is made without running any constructor.
    /// </summary>
    class FieldResolver : DefaultContractResolver
    {
        public FieldResolver()
        {
            IgnoreSerializableAttribute = false;
        }

        protected override JsonObjectContract CreateObjectContract(Type objectType)
        {
            JsonObjectContract contract = base.CreateObjectContract(objectType);
            if (!objectType.IsValueType && !objectType.IsAbstract &&
                objectType.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) == null)
            {
                contract.DefaultCreator = () => FormatterServices.GetUninitializedObject(objectType);
                contract.DefaultCreatorNonPublic = false;
            }
            return contract;
        }
    }

    static string GetPath(string name)
    {
        return Path.Combine(Application.persistentDataPath, name + ".json");
    }

    #region Files
    /// <summary>
    /// A missing file gives default(T).
    /// </summary>
    public static T LoadData<T>(string name)
    {
        string path = GetPath(name);
        lock (fileLock)
        {
            if (!File.Exists(path))
                return default(T);
            return JsonConvert.DeserializeObject<T>(File.ReadAllText(path, Encoding.UTF8), settings);
        }
    }

    /// <summary>
    /// The game saves from pool threads while the main thread may add to the same save; a write
    /// that meets such a change serializes again rather than throw, since an exception here would
    /// leave GameManager's save handle unsignalled.
    /// </summary>
    public static void SaveData<T>(T data, string name)
    {
        string json = null;
        for (int attempt = 1; json == null; attempt++)
        {
            try
            {
                json = JsonConvert.SerializeObject(data, settings);
            }
            catch (InvalidOperationException) when (attempt < 100)
            {
                System.Threading.Thread.Sleep(1);
            }
        }
        string path = GetPath(name);
        lock (fileLock)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, json, new UTF8Encoding(false));
        }
    }

    /// <summary>
    /// Writes a new file, replacing any file of that name.
    /// </summary>
    public static void Create<T>(T data, string name)
    {
        SaveData(data, name);
    }

    public static bool IsDataExist(string name)
    {
        lock (fileLock)
        {
            return File.Exists(GetPath(name));
        }
    }

    public static void DeleteFile(string name)
    {
        lock (fileLock)
        {
            File.Delete(GetPath(name));
        }
    }
    #endregion

    #region MetaPlay
    public static void CreateMetaPlay(GamepalyData.MetaPlayState metaPlay)
    {
        Create(metaPlay, metaPlayName);
    }

    public static void DeleteMetaPlay()
    {
        DeleteFile(metaPlayName);
    }

    /// <summary>
    /// A table without a stored state (or no meta-play file) gives a fresh PlayState.
    /// </summary>
    public static GamepalyData.PlayState GetTablePlayState(int tableId)
    {
        GamepalyData.MetaPlayState metaPlay = LoadData<GamepalyData.MetaPlayState>(metaPlayName);
        if (metaPlay == null)
            return new GamepalyData.PlayState(tableId);
        return metaPlay.GetTableState(tableId);
    }

    /// <summary>
    /// Loads the meta-play (or starts one for appId), stores the state and saves it, all under the
    /// lock so two writers do not lose each other's table.
    /// </summary>
    public static void SetTablePlayState(GamepalyData.PlayState state, int appId)
    {
        lock (fileLock)
        {
            GamepalyData.MetaPlayState metaPlay = LoadData<GamepalyData.MetaPlayState>(metaPlayName);
            if (metaPlay == null)
                metaPlay = new GamepalyData.MetaPlayState(appId);
            metaPlay.SetTableState(state);
            SaveData(metaPlay, metaPlayName);
        }
    }
    #endregion

    #region Assets
    public static GamepalyData.PackData[] LoadPackAsset()
    {
        return Resources.Load<PackAsset>("PackAsset").packData;
    }

    /// <summary>
    /// Returns the PackWizard's free packs and hands out its new packs (pack indexes).
    /// </summary>
    public static int[] GetFreePack(out int[] newPack)
    {
        PackWizard wizard = Resources.Load<PackWizard>("PackWizard");
        newPack = wizard.newPack;
        return wizard.freePack;
    }

    /// <summary>
    /// The bytes are the UTF-8 JSON of the tables by id; the key is not used.
    /// </summary>
    public static Dictionary<int, GamepalyData.TableAssetData> LoadTableFromDic(byte[] bytes, string key)
    {
        string json = Encoding.UTF8.GetString(bytes);
        return JsonConvert.DeserializeObject<Dictionary<int, GamepalyData.TableAssetData>>(json, settings);
    }

    /// <summary>
    /// The bytes are the UTF-8 JSON of each pack name's table ids.
    /// </summary>
    public static Dictionary<string, int[]> LoadMetaGroupFromDic(byte[] bytes)
    {
        string json = Encoding.UTF8.GetString(bytes);
        return JsonConvert.DeserializeObject<Dictionary<string, int[]>>(json, settings);
    }
    #endregion
}
