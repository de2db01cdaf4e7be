/*
 * Registers one protocol ID: its name, the handler method invoked by reflection, and the object
 * that method is invoked on.
 */
using System;
using UnityEngine;

namespace TinyNet
{
    //所有协议映射到这里
    public class NetMessage
    {
        public string msgName;
        public System.Reflection.MethodInfo msgHandler;
        public System.Object obj;
        public Int16 msgId = -1;

        public NetMessage(Int16 id, string name, System.Reflection.MethodInfo handler, System.Object ob)
        {
            this.msgId = id;
            this.msgName = name;
            this.msgHandler = handler;
            this.obj = ob;
        }
    }
}
