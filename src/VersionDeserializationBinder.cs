/*
 * Resolves each serialized type name against the running assembly's full name, ignoring the
 * assembly named in the stream, so data written under another assembly version still binds; empty
 * names yield null.
 */
using System;
using System.Reflection;
using System.Runtime.Serialization;

public sealed class VersionDeserializationBinder : SerializationBinder {
  public override Type BindToType(string assemblyName, string typeName) {
    if (!string.IsNullOrEmpty(assemblyName) && !string.IsNullOrEmpty(typeName)) {
      Type typeToDeserialize = null;
      assemblyName = Assembly.GetExecutingAssembly().FullName;
      // The following line of code returns the type. 
      typeToDeserialize = Type.GetType(String.Format("{0}, {1}", typeName, assemblyName));
      return typeToDeserialize;
    }
    return null;
  }
}
