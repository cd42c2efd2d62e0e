/*
 * Plain holder for browser, proxy and startup settings, with auto-properties only and no
 * validation.
 */
using System;

namespace VelmeZa.OpenClass
{
	/// <summary>
	/// Lets runtime serializers save and restore the property backing fields.
	/// </summary>
	[Serializable]
	public class OptionConfig
	{
		//浏览器主页
		public string HomeUrl{get;set;}
		//是否打开ip代理
		public bool IsOpenIPProxy{get;set;}
		//代理ip
		public string IPProxy{get;set;}
		//浏览器类型
		public string UserAgent{get;set;}
		/// <summary>
		/// Any int is accepted here, since nothing checks the range.
		/// </summary>
		public int CacheMode{get;set;}
		//已取消的升级版本
		public string CancelVersion{get;set;}
		public bool IsAutoStartScript{get;set;}
		public bool IsAutoRunDefend{get;set;}
		public bool IsDeleteLog{get;set;}
		public bool IsDeleteDefaultCache{get;set;}
		
		
	}
}
