/*
 * Declares an attribute for assemblies or classes that carries one string value.
 */
using System;

namespace RustemSoft.Skater
{
	[AttributeUsage(AttributeTargets.Assembly | AttributeTargets.Class)]
	public class Skater_NET_Obfuscator_29201670222 : Attribute
	{
		/// <summary>
		/// Public field, so usages can set it as a named argument.
		/// </summary>
		public string dt;
	}
}
