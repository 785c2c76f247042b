/*
 * Reads a comma-separated list and keeps the first field of each line as a bundle name, so that
 * Contains can tell whether a bundle belongs to the set.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;

namespace Nova.Resource
{
	public class ResPckInfo
	{
        private string _name;
        public string Name
        {
            get { return _name; }
            set { _name = value; }
        }


        private List<string> _bundles = new List<string>();

        public ResPckInfo()
		{
		}

		#region 加载索引
		/// <summary>
		/// Entries are appended rather than replaced, so calling Load twice without Clear keeps
		/// duplicate names.
		/// </summary>
		public bool Load(string filePath)
		{
			using (StreamReader file = new StreamReader(filePath))
			{
			    if (file == null)
			    {
			        return false;
			    }

			    string line = "";
			    while ((line = file.ReadLine()) != null)
			    {
			        // The line is trimmed before it is split, so "a, b, c" gives the bundle name
			        // "a". A line with fewer than three fields is ignored.
			        string[] fields = line.Trim().Split(',');
			        if (fields.Length != 0 && fields.Length >= 3)
			        {
			            string bundleName = fields[0].Trim();
			            _bundles.Add(bundleName);
			        }
			    }
			}

			return true;
		}
		
		public void Clear()
		{
			_bundles.Clear();
		}

		public bool Contains(string bundle)
		{
			return _bundles.Contains(bundle);
		}
		#endregion
		
	}
}
