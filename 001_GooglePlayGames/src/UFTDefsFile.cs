/*
 * Defines an exception that carries a texture path, and a helper that picks the next unused
 * numbered file name in the project's data folder.
 */
using System;
using System.IO;
using System.Xml.Serialization;
using UnityEngine;


public class TextureDoesNotExistsException : Exception
{
	public string texturePath;
	
	public TextureDoesNotExistsException(string path)
	{
		this.texturePath = path;
	}
}

public class UFTFileUtil
{
    public static string getFileName(string fileMask)
    {
        int lastId = -1;
        string[] files = Directory.GetFiles(Application.dataPath, fileMask + "*");
        foreach (var file in files)
        {
            string fileName = file.Substring(file.LastIndexOf('/') + 1);
            int dotIndex = fileName.LastIndexOf('.');
            string nameCutExt = fileName;
            if (dotIndex > -1)
            {
                nameCutExt = fileName.Substring(0, dotIndex);
            }
            // For mask "atlas", the files atlas3.png and atlas7.asset give ids 3 and 7, so the
            // result is atlas8.
            string idString = nameCutExt.Replace(fileMask, string.Empty);
            int id = 0;
            // A suffix that is not a number counts as id 0.
            try { id = Convert.ToInt32(idString); } catch { }
            lastId = id > lastId ? id : lastId;
        }
        // When no file matches, lastId stays -1 and the result is the mask plus 0.
        if (lastId == -1)
        {
            return fileMask + "0";
        }
        return fileMask + (++lastId);
    }

    
}
