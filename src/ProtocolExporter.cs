/*
 * Builds three lookup tables from message id to message type, once, when the class is first used.
 * It scans the exported types of the Assembly-CSharp assembly for IMessage subclasses. The type
 * name prefix picks the table: STAR_PUSH_, STAR_REQ_TX_ or STAR_RES_. Subclasses with other names,
 * such as the STAR_ST_ types, go into none.
 */
using System;
using System.Collections.Generic;
using XDR;

public static class ProtocolExporter
{
	private static readonly Dictionary<int, System.Type> requestTxProtocolTypes;
	private static readonly Dictionary<int, System.Type> responseProtocolTypes;
	private static readonly Dictionary<int, System.Type> pushProtocolTypes;

	static ProtocolExporter()
	{
		requestTxProtocolTypes = new Dictionary<int, System.Type>();
		responseProtocolTypes = new Dictionary<int, System.Type>();
		pushProtocolTypes = new Dictionary<int, System.Type>();
        System.Reflection.Assembly[] assemblyList = AppDomain.CurrentDomain.GetAssemblies();
        foreach (System.Reflection.Assembly assembly in assemblyList)
        {
            // Assemblies with any other name are skipped entirely.
            if (String.Equals(assembly.GetName().Name, "Assembly-CSharp"))
            {
                System.Type[] typeList = assembly.GetExportedTypes();
                foreach (System.Type type in typeList)
                {
                    if (type.IsSubclassOf(typeof(IMessage)))
                    {
                        // nMsgID is read by reflection as a static field with no target object,
                        // and its value becomes the dictionary key.
                        int msgid = (int)type.InvokeMember("nMsgID", System.Reflection.BindingFlags.GetField, null, null, null);
                        if (type.Name.StartsWith("STAR_PUSH_"))
                        {
                            // The indexer overwrites, so when two types share an id, the one
                            // scanned last wins.
                            pushProtocolTypes[msgid] = type;
                        }
                        else if (type.Name.StartsWith("STAR_REQ_TX_"))
                        {
                            requestTxProtocolTypes[msgid] = type;
                        }
                        else if (type.Name.StartsWith("STAR_RES_"))
                        {
                            responseProtocolTypes[msgid] = type;
                        }
                    }
                }
            }
        }
	}

	/// <summary>
	/// Each getter hands out the shared dictionary itself rather than a copy, so a change made by
	/// one caller is seen by all.
	/// </summary>
	public static Dictionary<int, System.Type> GetReqTxProtocolTypes()
	{
		return requestTxProtocolTypes;
	}

	public static Dictionary<int, System.Type> GetResProtocolTypes()
	{
		return responseProtocolTypes;
	}

	public static Dictionary<int, System.Type> GetPushProtocolTypes()
	{
		return pushProtocolTypes;
	}

}
