/*
 * Holds the named children of one node in a setting tree, as a dictionary from name to node, and
 * keeps each child's own name and parent reference in step with the key it is stored under. Add
 * and Setter attach a node: they choose its concrete class from NodeType, and for arrays from
 * ItemType, store it, then call that class's SetNameAndParent(key, this). Remove detaches a node
 * by calling SetNameAndParent() after the dictionary entry is gone. The typed Add*, Get*, TryGet*
 * and GetOrSet* helpers, and SaveTo/LoadFrom for ISettingSerializable objects, are all built on
 * these three operations.
 */
using System;
using Zennorio.ArborSonic3D.Utils.Collections;
using Zennorio.ArborSonic3D.Utils.Validation;
using Zennorio.ArborSonic3D.Utils.Info;


namespace Zennorio.ArborSonic3D.Utils.IO.Settings
{
    /// <summary>
    /// Represents a setting object.
    /// </summary>
	public class SettingObject : Dictionary<string, ISettingNode>, ISettingNode
	{
	    /// <summary>
	    /// Null while this object is detached; set by the parent's Add or Setter and reset to null
	    /// when the parent removes it.
	    /// </summary>
	    private ISettingNode parent;
        /// <summary>
        /// The key under which the parent stores this object, or an empty string while detached.
        /// </summary>
        private string       sName;


        /// <summary>
        /// A new object starts detached, with an empty name and a null parent, so it can serve as a
        /// tree root or be passed to another object's Add.
        /// </summary>
        public SettingObject()
        {
            this.sName = String.Empty;
        }

        /// <summary>
        /// Object for objects.
        /// </summary>
        public SettingNodeType NodeType
        {
            get
            {
                return SettingNodeType.Object;
            }
        }


        /// <summary>
        /// False for objects.
        /// </summary>
        public bool IsValue
        {
            get
            {
                return false;
            }
        }


        /// <summary>
        /// True for objects.
        /// </summary>
        public bool IsObject
        {
            get
            {
                return true;
            }
        }


        /// <summary>
        /// False for objects.
        /// </summary>
        public bool IsArray
        {
            get
            {
                return false;
            }
        }


        /// <summary>
        /// The parent of this node.
        /// </summary>
        public ISettingNode Parent
        {
            get
            {
                return this.parent;
            }
        }


        /// <summary>
        /// The name of this node.
        /// </summary>
        public string Name
        {
            get
            {
                return this.sName;
            }
        }


        /// <summary>
        /// The absolute path of this node. This property uses the ISettingNode.Parent property,
        /// going up the tree until it reaches the root.
        /// </summary>
        public SettingPath Path
        {
            get
            {
                // Computed on every read by walking Parent links, so the result follows the
                // current attachment and its cost grows with the node's depth.
                return SettingValue.GetPath(this);
            }
        }


        /// <summary>
        /// Allows for quick navigation of a setting tree using SettingPath objects.
        /// </summary>
        /// <param name="path">The path of the wanted node.</param>
        /// <returns>
        /// If there WAS NO EXCEPTION; then the node at the path. This is guaranteed to
        /// be in the subtree of this node ONLY IF the input path is relative.
        /// </returns>
        public ISettingNode GetNodeAt(SettingPath path)
        {
            // Passes this object as the starting node, so a relative path such as "a/0" is
            // resolved from here, while an absolute path is not limited to this subtree.
            return Setting.GetNodeAt(this, path);
        }


        /// <summary>
        /// The lookup comes first so a missing key returns false without changing anything; the
        /// child is detached only after base.Remove succeeds, so a failed removal leaves its name
        /// and parent intact.
        /// </summary>
        public override bool Remove(string key)
        {
            ISettingNode subnode;

            if(!this.TryGetValue(key, out subnode))
                return false;

            // Each concrete node class has its own internal SetNameAndParent, so the node is cast
            // to its class by NodeType before it can be detached.
            switch(subnode.NodeType)
            {
                case SettingNodeType.Value:
                    SettingValue tempSetting = (SettingValue)subnode;

                    if(base.Remove(key))
                    {
                        tempSetting.SetNameAndParent();
                        return true;
                    }
                        
                    break;

                case SettingNodeType.Object:
                    SettingObject tempObject = (SettingObject)subnode;

                    if(base.Remove(key))
                    {
                        tempObject.SetNameAndParent();
                        return true;
                    }

                    break;

                case SettingNodeType.Array:
                    // Arrays are split again by ItemType; for example, an array whose ItemType is
                    // Object is cast to SettingArrayOfObjects.
                    SettingNodeType itemType = ((ISettingArray)subnode).ItemType;

                    switch(itemType)
                    {
                        case SettingNodeType.Value:
                            SettingArrayOfValues tempValueArray = (SettingArrayOfValues)subnode;

                            if(base.Remove(key))
                            {
                                tempValueArray.SetNameAndParent();
                                return true;
                            }

                            break;

                        case SettingNodeType.Object:
                            SettingArrayOfObjects tempObjectArray = (SettingArrayOfObjects)subnode;

                            if(base.Remove(key))
                            {
                                tempObjectArray.SetNameAndParent();
                                return true;
                            }

                            break;

                        case SettingNodeType.Array:
                            SettingArrayOfArrays tempArrayArray = (SettingArrayOfArrays)subnode;

                            if(base.Remove(key))
                            {
                                tempArrayArray.SetNameAndParent();
                                return true;
                            }

                            break;
                    }

                    break;
            }

            // Reached when the key is absent, when base.Remove fails, or when NodeType or ItemType
            // matches none of the cases above.
            return false;
        }

        
        /// <summary>
        /// Preconditions are a non-null node with no parent and a key that passes
        /// SettingConditions.IsValidName. The entry is stored before the node's name and parent are
        /// set, so if base.Add throws, the node stays detached.
        /// </summary>
        public override void Add(string key, ISettingNode value)
        {
            Ensure.IsNotNull(value, "value");
            // A node can have only one parent; to move a child to another object, Remove it from
            // its current owner first so its Parent is cleared.
            Ensure.IsNull(value.Parent, "value.Parent");
            Ensure.That(key, "key", SettingConditions.IsValidName);

            // Dispatch mirrors Remove: the node is cast to its concrete class so that class's
            // SetNameAndParent can record the key and this object as its parent.
            switch(value.NodeType)
            {
                case SettingNodeType.Value:
                    SettingValue tempSetting = (SettingValue)value;
                    
                    base.Add(key, value);
                    tempSetting.SetNameAndParent(key, this);
                    break;

                case SettingNodeType.Object:
                    SettingObject tempObject = (SettingObject)value;
                    
                    base.Add(key, value);
                    tempObject.SetNameAndParent(key, this);
                    break;

                case SettingNodeType.Array:
                    SettingNodeType itemType = ((ISettingArray)value).ItemType;

                    switch(itemType)
                    {
                        case SettingNodeType.Value:
                            SettingArrayOfValues tempValueArray = (SettingArrayOfValues)value;
                    
                            base.Add(key, value);
                            tempValueArray.SetNameAndParent(key, this);
                            break;

                        case SettingNodeType.Object:
                            SettingArrayOfObjects tempObjectArray = (SettingArrayOfObjects)value;
                    
                            base.Add(key, value);
                            tempObjectArray.SetNameAndParent(key, this);
                            break;

                        case SettingNodeType.Array:
                            SettingArrayOfArrays tempArrayArray = (SettingArrayOfArrays)value;
                    
                            base.Add(key, value);
                            tempArrayArray.SetNameAndParent(key, this);
                            break;
                    }

                    break;
            }
        }


        /// <summary>
        /// Stores value under key, replacing any existing entry. Unlike Add, it accepts a node that
        /// is already attached to this object, as handled below.
        /// </summary>
        protected override void Setter(string key, ISettingNode value)
        {
            Ensure.IsNotNull(value, "value");
            Ensure.That(key, "key", SettingConditions.IsValidName);

            // A node whose parent is this object causes an immediate return with no change; a node
            // owned by any other parent is refused with an exception.
            if(value.Parent != null)
            {
                if(value.Parent == this)
                    return;

                throw CallInfo.DecorateException(new System.ArgumentException("Tried to tie a node into a setting tree, while it's already a part of another tree!"));
            }

            // Detaches the current occupant of key, if any, before the new node is stored, so the
            // replaced node's name and parent are cleared. For a new key this call returns false
            // and has no effect.
            this.Remove(key);

            switch(value.NodeType)
            {
                case SettingNodeType.Value:
                    SettingValue tempSetting = (SettingValue)value;
                    
                    base.Setter(key, value);
                    tempSetting.SetNameAndParent(key, this);
                    break;

                case SettingNodeType.Object:
                    SettingObject tempObject = (SettingObject)value;
                    
                    base.Setter(key, value);
                    tempObject.SetNameAndParent(key, this);
                    break;

                case SettingNodeType.Array:
                    SettingNodeType itemType = ((ISettingArray)value).ItemType;

                    switch(itemType)
                    {
                        case SettingNodeType.Value:
                            SettingArrayOfValues tempValueArray = (SettingArrayOfValues)value;
                    
                            base.Setter(key, value);
                            tempValueArray.SetNameAndParent(key, this);
                            break;

                        case SettingNodeType.Object:
                            SettingArrayOfObjects tempObjectArray = (SettingArrayOfObjects)value;
                    
                            base.Setter(key, value);
                            tempObjectArray.SetNameAndParent(key, this);
                            break;

                        case SettingNodeType.Array:
                            SettingArrayOfArrays tempArrayArray = (SettingArrayOfArrays)value;
                    
                            base.Setter(key, value);
                            tempArrayArray.SetNameAndParent(key, this);
                            break;
                    }

                    break;
            }
        }


        /// <summary>
        /// Each Add* helper creates a fresh, detached node and goes through Add, so the same name
        /// validation applies and the new node comes back already attached.
        /// </summary>
        public SettingValue AddValue(string sName)
        {
            SettingValue newSetting = new SettingValue();

            this.Add(sName, newSetting);
            return newSetting;
        }


        public SettingObject AddObject(string sName)
        {
            SettingObject newObject = new SettingObject();

            this.Add(sName, newObject);
            return newObject;
        }


        public SettingArrayOfValues AddArrayOfValues(string sName)
        {
            SettingArrayOfValues newArray = new SettingArrayOfValues();

            this.Add(sName, newArray);
            return newArray;
        }


        public SettingArrayOfObjects AddArrayOfObjects(string sName)
        {
            SettingArrayOfObjects newArray = new SettingArrayOfObjects();

            this.Add(sName, newArray);
            return newArray;
        }


        public SettingArrayOfArrays AddArrayOfArrays(string sName)
        {
            SettingArrayOfArrays newArray = new SettingArrayOfArrays();

            this.Add(sName, newArray);
            return newArray;
        }


        /// <summary>
        /// Each Get* helper is the indexer plus a cast, so a node of another kind under that name
        /// throws InvalidCastException, and a missing name behaves as the base indexer does.
        /// </summary>
        public SettingValue GetValue(string sName)
        {
            return (SettingValue)this[sName];
        }


        public SettingObject GetObject(string sName)
        {
            return (SettingObject)this[sName];
        }


        public SettingArrayOfValues GetArrayOfValues(string sName)
        {
            return (SettingArrayOfValues)this[sName];
        }


        public SettingArrayOfObjects GetArrayOfObjects(string sName)
        {
            return (SettingArrayOfObjects)this[sName];
        }


        public SettingArrayOfArrays GetArrayOfArrays(string sName)
        {
            return (SettingArrayOfArrays)this[sName];
        }


        /// <summary>
        /// Returns false both when the name is absent and when the node under it is not a
        /// SettingValue; the out value is null in both cases.
        /// </summary>
        public bool TryGetValue(string sName, out SettingValue setting)
        {
            ISettingNode subnode;

            if(this.TryGetValue(sName, out subnode))
            {
                setting = subnode as SettingValue;
                return setting != null;
            }

            setting = null;
            return false;
        }


        public bool TryGetObject(string sName, out SettingObject setting)
        {
            ISettingNode subnode;

            if(this.TryGetValue(sName, out subnode))
            {
                setting = subnode as SettingObject;
                return setting != null;
            }

            setting = null;
            return false;
        }


        /// <summary>
        /// The three TryGetArray overloads differ only in their out type. The caller selects one by
        /// the variable it passes, and each overload succeeds only for that array class.
        /// </summary>
        public bool TryGetArray(string sName, out SettingArrayOfValues setting)
        {
            ISettingNode subnode;

            if(this.TryGetValue(sName, out subnode))
            {
                setting = subnode as SettingArrayOfValues;
                return setting != null;
            }

            setting = null;
            return false;
        }


        public bool TryGetArray(string sName, out SettingArrayOfObjects setting)
        {
            ISettingNode subnode;

            if(this.TryGetValue(sName, out subnode))
            {
                setting = subnode as SettingArrayOfObjects;
                return setting != null;
            }

            setting = null;
            return false;
        }


        public bool TryGetArray(string sName, out SettingArrayOfArrays setting)
        {
            ISettingNode subnode;

            if(this.TryGetValue(sName, out subnode))
            {
                setting = subnode as SettingArrayOfArrays;
                return setting != null;
            }

            setting = null;
            return false;
        }


        /// <summary>
        /// Returns an existing node without checking its kind, so a cast failure throws when
        /// another kind sits under the name; otherwise the matching Add* helper creates the node.
        /// </summary>
        public SettingValue GetOrSetValue(string sName)
        {
            ISettingNode subnode;

            if(this.TryGetValue(sName, out subnode))
                return (SettingValue)subnode;

            return this.AddValue(sName);
        }


        public SettingObject GetOrSetObject(string sName)
        {
            ISettingNode subnode;

            if(this.TryGetValue(sName, out subnode))
                return (SettingObject)subnode;

            return this.AddObject(sName);
        }


        public SettingArrayOfValues GetOrSetArrayOfValues(string sName)
        {
            ISettingNode subnode;

            if(this.TryGetValue(sName, out subnode))
                return (SettingArrayOfValues)subnode;

            return this.AddArrayOfValues(sName);
        }


        public SettingArrayOfObjects GetOrSetArrayOfObjects(string sName)
        {
            ISettingNode subnode;

            if(this.TryGetValue(sName, out subnode))
                return (SettingArrayOfObjects)subnode;

            return this.AddArrayOfObjects(sName);
        }


        public SettingArrayOfArrays GetOrSetArrayOfArrays(string sName)
        {
            ISettingNode subnode;

            if(this.TryGetValue(sName, out subnode))
                return (SettingArrayOfArrays)subnode;

            return this.AddArrayOfArrays(sName);
        }


        /// <summary>
        /// The default is written only when the node is newly created. For example,
        /// GetOrSetValue("volume", 5) on an empty object creates "volume" holding 5, and a later
        /// GetOrSetValue("volume", 7) returns that node still holding 5.
        /// </summary>
        public SettingValue GetOrSetValue(string sName, bool defaultValue)
        {
            ISettingNode subnode;

            if(this.TryGetValue(sName, out subnode))
                return (SettingValue)subnode;

            SettingValue newValue = this.AddValue(sName);
            newValue.Write(defaultValue);

            return newValue;
        }


        public SettingValue GetOrSetValue(string sName, byte defaultValue)
        {
            ISettingNode subnode;

            if(this.TryGetValue(sName, out subnode))
                return (SettingValue)subnode;

            SettingValue newValue = this.AddValue(sName);
            newValue.Write(defaultValue);

            return newValue;
        }


        public SettingValue GetOrSetValue(string sName, sbyte defaultValue)
        {
            ISettingNode subnode;

            if(this.TryGetValue(sName, out subnode))
                return (SettingValue)subnode;

            SettingValue newValue = this.AddValue(sName);
            newValue.Write(defaultValue);

            return newValue;
        }


        public SettingValue GetOrSetValue(string sName, char defaultValue)
        {
            ISettingNode subnode;

            if(this.TryGetValue(sName, out subnode))
                return (SettingValue)subnode;

            SettingValue newValue = this.AddValue(sName);
            newValue.Write(defaultValue);

            return newValue;
        }


        public SettingValue GetOrSetValue(string sName, decimal defaultValue)
        {
            ISettingNode subnode;

            if(this.TryGetValue(sName, out subnode))
                return (SettingValue)subnode;

            SettingValue newValue = this.AddValue(sName);
            newValue.Write(defaultValue);

            return newValue;
        }


        public SettingValue GetOrSetValue(string sName, double defaultValue)
        {
            ISettingNode subnode;

            if(this.TryGetValue(sName, out subnode))
                return (SettingValue)subnode;

            SettingValue newValue = this.AddValue(sName);
            newValue.Write(defaultValue);

            return newValue;
        }


        public SettingValue GetOrSetValue(string sName, float defaultValue)
        {
            ISettingNode subnode;

            if(this.TryGetValue(sName, out subnode))
                return (SettingValue)subnode;

            SettingValue newValue = this.AddValue(sName);
            newValue.Write(defaultValue);

            return newValue;
        }


        public SettingValue GetOrSetValue(string sName, short defaultValue)
        {
            ISettingNode subnode;

            if(this.TryGetValue(sName, out subnode))
                return (SettingValue)subnode;

            SettingValue newValue = this.AddValue(sName);
            newValue.Write(defaultValue);

            return newValue;
        }


        public SettingValue GetOrSetValue(string sName, ushort defaultValue)
        {
            ISettingNode subnode;

            if(this.TryGetValue(sName, out subnode))
                return (SettingValue)subnode;

            SettingValue newValue = this.AddValue(sName);
            newValue.Write(defaultValue);

            return newValue;
        }


        public SettingValue GetOrSetValue(string sName, int defaultValue)
        {
            ISettingNode subnode;

            if(this.TryGetValue(sName, out subnode))
                return (SettingValue)subnode;

            SettingValue newValue = this.AddValue(sName);
            newValue.Write(defaultValue);

            return newValue;
        }


        public SettingValue GetOrSetValue(string sName, uint defaultValue)
        {
            ISettingNode subnode;

            if(this.TryGetValue(sName, out subnode))
                return (SettingValue)subnode;

            SettingValue newValue = this.AddValue(sName);
            newValue.Write(defaultValue);

            return newValue;
        }


        public SettingValue GetOrSetValue(string sName, long defaultValue)
        {
            ISettingNode subnode;

            if(this.TryGetValue(sName, out subnode))
                return (SettingValue)subnode;

            SettingValue newValue = this.AddValue(sName);
            newValue.Write(defaultValue);

            return newValue;
        }


        public SettingValue GetOrSetValue(string sName, ulong defaultValue)
        {
            ISettingNode subnode;

            if(this.TryGetValue(sName, out subnode))
                return (SettingValue)subnode;

            SettingValue newValue = this.AddValue(sName);
            newValue.Write(defaultValue);

            return newValue;
        }


        /// <summary>
        /// The string default is passed to Write in the same way as the other overloads, and only
        /// for a newly created node.
        /// </summary>
        public SettingValue GetOrSetValue(string sName, string defaultValue)
        {
            ISettingNode subnode;

            if(this.TryGetValue(sName, out subnode))
                return (SettingValue)subnode;

            SettingValue newValue = this.AddValue(sName);
            newValue.Write(defaultValue);

            return newValue;
        }


        /// <summary>
        /// Saves the specified object into the setting object, writing or overwriting the specified subnode.
        /// </summary>
        /// <param name="sName">The name of the subnode to be written/overwritten.</param>
        /// <param name="obj">The object whose state is to be saved.</param>
        /// <returns>True, if there WAS NO EXCEPTION; otherwise false. The boolean result flag is use when the
        /// setting node cannot be overwritten, because it has a parent assigned to it. This is possible when
        /// the setting node is part of another setting object.</returns>
        public bool SaveTo(string sName, ISettingSerializable obj)
        {
            // The state to store is obtained from obj.SerializedState; if it is null, the Add
            // calls below reject it with an exception.
            Ensure.IsNotNull(obj, "obj");

            ISettingNode tempNode = obj.SerializedState;
            ISettingNode oldNode;

            if(this.TryGetValue(sName, out oldNode))
            {
                // The same instance is already stored under the name, so nothing is changed and
                // the call counts as a success.
                if(object.ReferenceEquals(tempNode, oldNode))
                    return true;

                // A serialized node that already has a parent somewhere else is refused before the
                // old node is touched.
                if(tempNode != null && tempNode.Parent != null)
                    return false;

                // The old node is detached and removed only after the parent check above has
                // passed, and the new node is added only if that removal succeeded.
                if(!this.Remove(sName))
                    return false;

                this.Add(sName, tempNode);
                return true;
            }

            // In this branch no old node exists, so a serialized node that already has a parent is
            // refused by Add's check with an exception rather than a false result.
            this.Add(sName, tempNode);
            return true;
        }

        
        /// <summary>
        /// Loads the specified object from the setting object.
        /// </summary>
        /// <param name="sName">The name of the subnode to be loaded into the object.</param>
        /// <param name="obj">The object whose state is to be loaded.</param>
        public void LoadFrom(string sName, ISettingSerializable obj)
        {
            // The result of TryGetValue is ignored on purpose: for a missing name subnode stays
            // null, and null is what obj receives.
            Ensure.IsNotNull(obj, "obj");

            ISettingNode subnode;

            this.TryGetValue(sName, out subnode);
            // Hands over the stored node itself, which is still attached to this object, rather
            // than a separate tree.
            obj.SerializedState = subnode;
        }


        /// <summary>
        /// Called by the containing object when it attaches this node. It performs no validation,
        /// so callers must pass a name that is valid and already used as the key.
        /// </summary>
        internal void SetNameAndParent(string sNewName, ISettingNode newParent)
        {
            this.sName = sNewName;
            this.parent = newParent;
        }


        /// <summary>
        /// Called by the containing object after removing this node, returning it to the detached
        /// state that the constructor creates.
        /// </summary>
        internal void SetNameAndParent()
        {
            this.sName = String.Empty;
            this.parent = null;
        }
	}
}
