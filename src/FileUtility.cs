/*
 * Wraps System.IO to copy and move directory trees and single files. CopyDirectory walks a tree
 * recursively, and MoveDirectory reuses it and then deletes the source. The file helpers guard
 * against a missing source or an existing target.
 */
using System;
using System.IO;
using UnityEngine;
using UnityEngine.U2D;
using UnityEngine.Networking;

public static class FileUtility
{
    public delegate bool WantToCopyFile(string fileFullPath);

    /// <summary>
    /// 覆盖文件夹，可控制是否覆盖
    /// </summary>
    public static void CopyDirectory(string srcPath, string aimPath, bool wantToOverride = true, WantToCopyFile wantToCopyFile = null)
    {
        // A trailing separator lets target names be built by plain concatenation; an empty aimPath
        // throws IndexOutOfRangeException here.
        if (aimPath[aimPath.Length - 1] != Path.DirectorySeparatorChar)
        {
            aimPath += Path.DirectorySeparatorChar;
        }

        if (!Directory.Exists(aimPath))
        {
            Directory.CreateDirectory(aimPath);
        }

        //拷贝文件
        string[] fileList = Directory.GetFileSystemEntries(srcPath);
        foreach (var file in fileList)
        {
            // Subdirectories recurse with the same flags; the filter delegate is asked only about
            // files, never about directories.
            if (Directory.Exists(file))//包含文件夹  
            {
                CopyDirectory(file, aimPath + Path.GetFileName(file), wantToOverride, wantToCopyFile);
            }
            else
            {
                // With overriding off, a file that already exists at the target is skipped without
                // notice.
                if (wantToOverride == false && File.Exists(aimPath + Path.GetFileName(file)))
                {

                }
                else
                {
                    if (wantToCopyFile == null || wantToCopyFile(file))
                    {
                        File.Copy(file, aimPath + Path.GetFileName(file), wantToOverride);
                    }
                }
            }
        }
    }

    public static void MoveDirectory(string srcPath, string aimPath, bool wantToOverride = true)
    {
        if (aimPath[aimPath.Length - 1] != Path.DirectorySeparatorChar)
        {
            aimPath += Path.DirectorySeparatorChar;
        }

        if (!Directory.Exists(aimPath))
        {
            Directory.CreateDirectory(aimPath);
        }

        string[] fileList = Directory.GetFileSystemEntries(srcPath);
        foreach (var file in fileList)
        {
            // This pass only logs when a source directory has the same name as an existing target
            // file; it stops nothing.
            if (wantToOverride == false && File.Exists(aimPath + Path.GetFileName(file)) && Directory.Exists(file))
            {
                Debug.LogError("<<>>>>>>>>>>--------------------" + Path.GetDirectoryName(file));
            }
        }
        CopyDirectory(srcPath, aimPath, wantToOverride);
        // The source tree is deleted recursively after the copy, including any files the copy
        // skipped.
        Directory.Delete(srcPath, true);
    }

    public static void CopyBinFile(string src, string dest, bool _override = true)
    {
        // A missing source is ignored without error.
        if (File.Exists(src))
        {
            File.Copy(src, dest, _override);
        }
    }
    public static void MoveFile(string src, string dest)
    {
        if (File.Exists(src))
        {
            if (File.Exists(dest))
            {
                // File.Move throws if the destination exists, so the old file is removed first.
                File.Delete(dest);
            }
            File.Move(src, dest);
        }
    }

    public delegate string ChangeFileContent(string originalFileContents);

    /// <summary>
    /// 拷贝文件，可修改文件内容
    /// </summary>
    public static void CopyFile(string srcPath, string aimPath, ChangeFileContent changeFileContent = null)
    {
        // Reads and writes the whole file as text, so it suits text files; the delegate can
        // rewrite the content in between.
        string filecontent = File.ReadAllText(srcPath);
        if (changeFileContent != null)
        {
            filecontent = changeFileContent(filecontent);
        }
        File.WriteAllText(aimPath, filecontent);
    }

    /// <summary>
    /// 获取absPath相对于curPath的相对路径
    /// curPath只能是目录不能是文件
    /// </summary>
    public static string GetRelativePath(string absPath, string curPath)
    {
        Uri uri = new Uri(absPath);
        // Appending a dot makes Uri treat curPath as a directory. For absPath C:/p/a/b.txt and
        // curPath C:/p the result is a/b.txt; both paths must be absolute.
        return new Uri(curPath + "/.").MakeRelativeUri(uri).ToString();
    }




}
