using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Zennorio.ArborSonic3D.Utils;
using Zennorio.ArborSonic3D.Utils.IO.Settings;
using Zennorio.ArborSonic3D.Utils.Validation;
using Zennorio.DataFlow;

namespace Zennorio.Content
{
    /// <summary>
    /// Base of every content: a named node of the content tree, created by its ContentType. It owns
    /// its children, holds the data flow properties registered by the derived class and reports their
    /// changes up the tree (TreeChanged) and, for persistant ones, to the root (HardDataChangedCallback).
    /// </summary>
    public abstract class Content : DisposableObject, ISettingSerializable
    {
        private readonly List<Content> children = new List<Content>();
        private readonly List<IDataProvider> dataFlowProperties = new List<IDataProvider>();
        private bool dataLinksConnected;

        protected Content(ContentType type)
        {
            Ensure.IsNotNull(type, "type");

            Type = type;
            Name = type.ContentName;
            Children = new ReadOnlyCollection<Content>(children);
            type.IncrementTotalInstanceCount();
        }

        /// <summary>
        /// The type this content was created by.
        /// </summary>
        public ContentType Type { get; private set; }

        /// <summary>
        /// The name the parent finds this content by.
        /// </summary>
        public string Name { get; set; }

        public Content Parent { get; private set; }

        /// <summary>
        /// The topmost ancestor, or this content when it has no parent.
        /// </summary>
        public Content Root => Parent == null ? this : Parent.Root;

        /// <summary>
        /// Whether the data of this content is valid (see ValidateData).
        /// </summary>
        public bool IsValid => ValidateData();

        public ReadOnlyCollection<Content> Children { get; private set; }

        /// <summary>
        /// Called when persistant data changed in this content or below it.
        /// </summary>
        public Action HardDataChangedCallback { get; set; }

        /// <summary>
        /// Raised when this content or one of its descendants changed; the sender is the content
        /// the change comes from.
        /// </summary>
        public event EventHandler TreeChanged;

        public abstract ISettingNode SerializedState { get; set; }

        #region Children

        public void AddChild(Content child)
        {
            Ensure.IsNotDisposed(this, "this");
            Ensure.IsNotNull(child, "child");
            Ensure.IsNull(child.Parent, "child.Parent");

            children.Add(child);
            child.Parent = this;
            OnChildAdded(child);
            PropagateTreeChanged(this, EventArgs.Empty);
        }

        /// <summary>
        /// Removes the child; when dispose is true the child's whole subtree is disposed as well.
        /// </summary>
        public void RemoveChild(Content child, bool dispose)
        {
            Ensure.IsNotNull(child, "child");
            Ensure.IsTrue(child.Parent == this, "child.Parent == this");

            DetachChild(child, dispose);
            if (dispose)
                child.DisposeTree();
        }

        private void DetachChild(Content child, bool dispose)
        {
            children.Remove(child);
            child.Parent = null;
            OnChildRemoved(child, dispose);
            PropagateTreeChanged(this, EventArgs.Empty);
        }

        /// <summary>
        /// Called when a child has been added to the Content.
        /// </summary>
        protected virtual void OnChildAdded(Content child)
        {
        }

        /// <summary>
        /// Called when a child has been removed from the Content.
        /// </summary>
        protected virtual void OnChildRemoved(Content child, bool dispose)
        {
        }

        /// <summary>
        /// Returns the child with the given name, or null.
        /// </summary>
        public Content TryFind(string name)
        {
            return TryFind(c => c.Name == name);
        }

        /// <summary>
        /// Returns the first child that matches, or null.
        /// </summary>
        public Content TryFind(Predicate<Content> match)
        {
            Ensure.IsNotNull(match, "match");
            return children.Find(match);
        }

        public Content Find(string name)
        {
            return TryFind(name) ?? throw new KeyNotFoundException("Content '" + name + "' not found in '" + Name + "'.");
        }

        public Content Find(Predicate<Content> match)
        {
            return TryFind(match) ?? throw new KeyNotFoundException("No matching content found in '" + Name + "'.");
        }

        /// <summary>
        /// Every descendant that matches, parents before their children.
        /// </summary>
        public IEnumerable<Content> FindAll(Predicate<Content> match)
        {
            Ensure.IsNotNull(match, "match");
            foreach (Content child in children.ToArray())
            {
                if (match(child))
                    yield return child;
                foreach (Content descendant in child.FindAll(match))
                    yield return descendant;
            }
        }

        #endregion

        #region Data flow

        /// <summary>
        /// Registers a data flow property of this content. A change of a persistant property is a
        /// change of the project's data (OnHardDataChanged); with autoUpdate a change raises TreeChanged.
        /// </summary>
        protected void RegisterDataFlowProperty(IDataProvider property, bool isPersistant = false, bool autoUpdate = true)
        {
            Ensure.IsNotNull(property, "property");

            dataFlowProperties.Add(property);
            property.Changed += (sender, e) =>
            {
                if (IsDisposed)
                    return;
                if (isPersistant)
                    OnHardDataChanged();
                if (autoUpdate)
                    PropagateTreeChanged(this, EventArgs.Empty);
            };
        }

        /// <summary>
        /// Called once, when the data links of this content are connected.
        /// Derived classes should override this so that connections can be established.
        /// </summary>
        protected virtual void OnDataLinksConnected()
        {
        }

        /// <summary>
        /// Tells every content of this subtree whose links were not yet connected that they are.
        /// </summary>
        protected void InitializeContentTreeAfterDataLinksConnected()
        {
            if (!dataLinksConnected)
            {
                dataLinksConnected = true;
                OnDataLinksConnected();
            }
            foreach (Content child in children.ToArray())
                child.InitializeContentTreeAfterDataLinksConnected();
        }

        /// <summary>
        /// The data is valid when every registered data flow property holds a valid value.
        /// </summary>
        protected virtual bool ValidateData()
        {
            foreach (IDataProvider property in dataFlowProperties)
                if (!property.IsValid)
                    return false;
            return true;
        }

        #endregion

        #region Change notification

        /// <summary>
        /// Raises TreeChanged here and on every ancestor.
        /// </summary>
        protected void PropagateTreeChanged(object sender, EventArgs e)
        {
            TreeChanged?.Invoke(sender, e);
            Parent?.PropagateTreeChanged(sender, e);
        }

        /// <summary>
        /// Reports a change of the persistant data up to the root of the tree.
        /// </summary>
        protected void OnHardDataChanged()
        {
            HardDataChangedCallback?.Invoke();
            Parent?.OnHardDataChanged();
        }

        #endregion

        #region Disposal

        /// <summary>
        /// Disposes the children, then this content.
        /// </summary>
        public void DisposeTree()
        {
            foreach (Content child in children.ToArray())
                child.DisposeTree();
            Dispose();
        }

        /// <summary>
        /// Releases what the derived content holds; called once, on Dispose.
        /// </summary>
        protected virtual void DisposeManadgedResources()
        {
            // A disposed content leaves its parent, and its properties and links let go of their
            // listeners and providers.
            if (Parent != null)
                Parent.DetachChild(this, true);
            foreach (IDataProvider property in dataFlowProperties)
                property.ClearEventHandlers();
            TreeChanged = null;
            HardDataChangedCallback = null;
        }

        protected override void Dispose(bool bIsDisposing)
        {
            if (!IsDisposed && bIsDisposing)
                DisposeManadgedResources();
            base.Dispose(bIsDisposing);
        }

        #endregion
    }
}
