using System;
using System.IO;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;
#if (UNITY_IPHONE || UNITY_ANDROID)
using System.IO.IsolatedStorage;
#endif


public class StaticDataManager
{
    private StaticDataManager() {
        
    }
	
	bool UseLocalData = false;
	
	private static StaticDataManager instance = new StaticDataManager();
    public static StaticDataManager S
    {
        get
        {
            return StaticDataManager.instance;
        }
    }
    public bool IsParsed = false;
	
	// data files read from the base path.
    public Dictionary<string, StaticDataFile> DataFiles = new Dictionary<string, StaticDataFile>();

	// streams for processing.
		
    public Dictionary<string, MemoryStream> DataStreams = new Dictionary<string, MemoryStream>();
	
    public string BasePath = String.Empty;

    public void Load(string path)
    {
        BasePath = path;

        try
        {
            if (!Directory.Exists(path))
            {
                Directory.CreateDirectory(path);
            }
        }
        catch (Exception ex)
        {
            Debug.LogException(ex);
        }
		
        foreach (var loader in StorageNames.AllLoaders)
        {
			this.AddDataFile(loader.Key + ".bytes");
        }
			
    }
	
	// Clears data stream
	public void Parse()
	{
		
		DataStreams.Clear();
		
        foreach (var loader in StorageNames.AllLoaders)
        {
			string fileName = loader.Key + ".bytes";
			
			MemoryStream ms = new MemoryStream(DataFiles[fileName].Data);
			
			DataStreams.Add(loader.Key, ms);
			
			loader.Value.Invoke();
        }
		
		IsParsed = true;
	}
	
    private void AddDataFile(string name)
    {
        StaticDataFile file = new StaticDataFile(name);

        if (!this.DataFiles.ContainsKey(file.FileName))
        {
            this.DataFiles.Add(file.FileName, file);
        }
        else
        {
            this.DataFiles.Remove(file.FileName);
            this.DataFiles.Add(file.FileName, file);
        }
    }

    private void AddDataFolder(string name, string pattern)
    {
        string[] files = Directory.GetFiles(Path.Combine(this.BasePath, name), pattern);

        foreach (string fn in files)
        {
            string fileName = name + "/" + Path.GetFileName(fn);

            StaticDataFile file = new StaticDataFile(fileName);

            this.DataFiles.Add(fileName, file);
        }
    }

    public void FlushDataFiles()
    {
        foreach (var file in this.DataFiles)
        {
            File.WriteAllBytes(Path.Combine(this.BasePath, file.Value.FileName), file.Value.Data);
        }
    }
}

public class StaticDataFile
{
    public string FileName;
    public byte[] Data;

    public StaticDataFile()
    {

    }

    public StaticDataFile(string name)
    {
        this.FileName = name;

        try {
            this.Data = File.ReadAllBytes(Path.Combine(StaticDataManager.S.BasePath, this.FileName));
        }
        catch (Exception) {
            this.Data = new byte[0];
        }
    }
}
