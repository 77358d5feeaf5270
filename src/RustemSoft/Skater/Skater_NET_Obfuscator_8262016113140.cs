/*
 * Declares an attribute for assemblies and classes that carries one public string field.
 */
using System;

namespace RustemSoft.Skater
{
    [AttributeUsage(AttributeTargets.Assembly | AttributeTargets.Class)]
    public class Skater_NET_Obfuscator_8262016113140 : Attribute
    {
        public String l;
    }
}
