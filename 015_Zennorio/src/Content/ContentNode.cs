using Zennorio.ArborSonic3D.Utils.Collections;
using Zennorio.ArborSonic3D.Utils.IO.Settings;
using Zennorio.ArborSonic3D.Utils.Validation;
using Zennorio.OldCommon.Module;
using System;
using System.Collections.Generic;
using System.IO;

namespace Zennorio.Content
{
    /// <summary>
    /// A node that stores a content and its children into a setting object and can rebuild them from it.
    /// </summary>
    public sealed class ContentNode : ISettingSerializable
    {
        private IRegistry registry;
        private readonly ZennorioList<ContentNode> childrenNodes = new ZennorioList<ContentNode>();
        private Content content;
        private SettingObject setting;
        private ContentNode parent;
        private SettingArrayOfObjects childrenArray;

        private const string c_sTypeName = "Type";
        private const string c_sDataName = "Data";
        private const string c_sChildrenName = "Children";
        private const string c_sNameName = "Name";

        //Allow creation of content node from file
        public ContentNode(IRegistry registry, SettingObject setting)
        {
            Ensure.IsNotNull(registry, "registry");
            Ensure.IsNotNull(setting, "setting");

            this.registry = registry;
            this.SerializedState = setting;
        }

        //Allow creation of content node from content
        public ContentNode(Content content)
        {
            Ensure.IsNotNull(content, "content");

            //Allocate the setting array
            this.setting = new SettingObject();
            this.childrenArray = setting.AddArrayOfObjects(c_sChildrenName);

            this.Content = content;
        }

        //Allow to create a new node by reading the setting array
        private ContentNode(ContentNode parent, IRegistry registry)
        {
            Ensure.IsNotNull(registry, "registry");
            Ensure.IsNotNull(parent, "parent");

            this.registry = registry;
            this.parent = parent;
        }

        //Allow to create a new node by reading the setting array
        private ContentNode(ContentNode parent, IRegistry registry, Content content)
        {
            Ensure.IsNotNull(registry, "registry");
            Ensure.IsNotNull(parent, "parent");
            Ensure.IsNotNull(content, "content");

            this.registry = registry;
            this.parent = parent;
            this.content = content;
        }

        ISettingNode ISettingSerializable.SerializedState
        {
            get
            {
                return this.SerializedState;
            }
            set
            {
                if (value != null) Ensure.IsTrue(value.IsObject, "value.IsObject");
                this.SerializedState = (SettingObject)value;
            }
        }

        private void SaveToSetting()
        {
            //Save this node into setting
            Ensure.IsNotNull(content, "this.content");
            setting.GetOrSetValue(c_sNameName).Write(content.Name);
            setting.SaveTo(c_sDataName, content);

            //Save the children array into setting
            for (int i = 0; i < childrenNodes.Count; i++)
            {
                ContentNode node = childrenNodes[i];
                // Each child's getter saves its own subtree first, so the whole tree is written
                // bottom-up before its setting is placed in this node's array.
                node.setting = node.SerializedState;

                // Slots that already exist are overwritten in place. Extra entries past the
                // current child count are left in the array.
                if (i < childrenArray.Count)
                {
                    childrenArray[i] = node.setting;
                }
                else
                {
                    childrenArray.Add(node.setting);
                }
            }
        }

        private void LoadFromSetting()
        {
            if (content != null)
            {
                // The stored type name is compared with the live content's type. On a mismatch the
                // content is dropped and rebuilt from the registry; on a match the same instance
                // is kept and only its state is reloaded.
                if (content.Type.FullName != setting.GetValue(c_sTypeName).ReadString())
                {
                    content = null;
                    childrenNodes.Clear();
                }
                else
                {
                    childrenNodes.Clear();
                }
            }

            //If there is no matching content, we need to create a new one
            if (content == null)
            {
                // The registry is looked up by the stored type's full name, and the result is cast
                // straight to ContentType.
                ContentType type = ((ContentType)registry.Get(setting.GetValue(c_sTypeName).ReadString()));
                content = type.Create();
            }

            content.Name = setting.GetValue(c_sNameName).ReadString();

            // The name is assigned before the data is loaded, so anything stored under Data is
            // applied last.
            setting.LoadFrom(c_sDataName, content);

            for (int i = 0; i < childrenArray.Count; i++)
            {
                SettingObject childSetting = childrenArray[i];
                ContentNode childNode;

                // Children are matched by name to reuse existing instances. A child with no match
                // gets a node with no content, so assigning its setting creates a fresh one.
                Content childContent = content.TryFind(childSetting.Name);

                if (childContent == null)
                {
                    childNode = new ContentNode(this, registry);
                }
                else
                {
                    childNode = new ContentNode(this, registry, childContent);
                }
                childrenNodes.Add(childNode);

                // This call may replace the child's content when its stored type differs. That is
                // why the contents are compared below and, on a change, the old child is swapped
                // for the new one.
                childNode.SerializedState = childSetting;

                if (childContent == null)
                {
                    // Here the child content was created by the child node's own load, so it still
                    // has to be attached under this content.
                    content.AddChild(childNode.content);
                }
                else
                {
                    Content newContent = childNode.content;
                    if (childContent != newContent)
                    {
                        content.RemoveChild(childContent, false);
                        content.AddChild(newContent);
                    }
                }
            }
        }

        /// <summary>
        /// This can be used to get or set the settings of this node
        /// NOTE: the caller is resposible to manage the lifetime of the setting it passed to node. Passing null is allowed and will reset this node, that can then be used to create a new content
        /// NOTE: the content instance does not change during this operation. If the setting's content type is different from this, the content will be reallocated.
        /// </summary>
        public SettingObject SerializedState
        {
            get
            {
                // Reading the state always re-saves the node and its children into the setting
                // first, so the object returned reflects the current content.
                SaveToSetting();
                return setting;
            }
            set
            {
                if (value == null)
                {
                    // Setting null detaches the node: it is removed at the same index from both of
                    // the parent's parallel lists, and its content is removed from the parent
                    // content.
                    if (content != null)
                    {
                        //Remove this node from the parent's childrenArray
                        if (parent != null)
                        {
                            int myIndex = parent.childrenNodes.IndexOf(this);
                            if (myIndex != -1)
                            {
                                parent.childrenNodes.RemoveAt(myIndex);
                                // childrenNodes and childrenArray are kept index-aligned, so one
                                // index is removed from each.
                                parent.childrenArray.RemoveAt(myIndex);
                            }

                            content.Parent.RemoveChild(content, false);
                        }
                        content = null;
                    }
                    parent = null;
                    return;
                }

                this.setting = value;
                // The Children array is created if the incoming setting lacks it, so loading never
                // sees a missing array.
                childrenArray = setting.GetOrSetArrayOfObjects(c_sChildrenName);
                LoadFromSetting();
            }
        }

        /// <summary>
        /// It is possible to copy the same content to a different registry.
        /// NOTE: this only change the association with a different registry, no new content is allocated.
        /// </summary>
        public IRegistry Registry
        {
            get
            {
                return registry;
            }
            set
            {
                Ensure.IsNotNull(value, "value");
                registry = value;
            }
        }

        public Content Content
        {
            get
            {
                return content;
            }
            set
            {
                //The content must not be disposed
                Ensure.IsNotDisposed(value, "value");

                //Only if the content is different
                if (content != value)
                {
                    // Assigning a new content rewrites Name, Type and Data and rebuilds the child
                    // nodes from the content's current children.
                    content = value;

                    //Remove whatever was in the setting for data
                    setting.Remove(c_sDataName);

                    //Are we setting a real content
                    if (content != null)
                    {
                        setting.GetOrSetValue(c_sNameName).Write(content.Name);
                        setting.GetOrSetValue(c_sTypeName).Write(content.Type.FullName);
                        setting.SaveTo(c_sDataName, content);

                        //Reset the array of children
                        childrenNodes.Clear();
                        childrenArray.Clear();

                        //Add a node for all the children
                        foreach (Content child in content.Children)
                        {
                            // Each child gets a standalone node with its own setting. The children
                            // array stays empty until the next save fills it.
                            childrenNodes.Add(new ContentNode(child));
                        }
                    }
                    else
                    {
                        //Remove all we can about the content
                        setting.Remove(c_sTypeName);
                        setting.Remove(c_sDataName);
                    }
                }
            }
        }
    }
}
