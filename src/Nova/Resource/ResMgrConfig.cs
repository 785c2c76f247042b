/*
 * Settings read by ResMgr.Start; an empty map file name makes ResMgr treat that map as already
 * loaded.
 */
using UnityEngine;

namespace Nova.Resource
{
	public class ResMgrConfig
	{
		public ResLoaderConfig	loaderConf		= new ResLoaderConfig();
		public string 			asset_map_file 	= "";
		public string 			bundle_map_file = "";
		public string 			bundle_met_file = "";
		public string 			atlas_met_file 	= "";
	}
}
