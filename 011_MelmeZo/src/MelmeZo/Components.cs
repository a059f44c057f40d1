/*
 * Keeps a static registry of component types keyed by full type name, builds each component on
 * first request, caches the instance and shows it on the main form. Add fills the registry,
 * GetComponent turns an entry into a configured instance, Load reuses or rebuilds that instance
 * and brings it forward, and Unload removes both the entry and the instance. Current, Loaded and
 * the listing properties read the same static dictionaries, dropping disposed or hidden entries as
 * they read.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.ComponentModel;
using MelmeZo.Forms;
using System.Windows.Forms;
using Component = MelmeZo.Forms.Component;

namespace MelmeZo
{
    public class Components
    {
        /// <summary>
        /// Set by Load and the Current setter; the Current getter checks it again on each read and
        /// may replace it.
        /// </summary>
        private static Component mCurrentComponent = null;
        /// <summary>
        /// Live instances by full name; an entry can stay here after its control is disposed until
        /// Load, Loaded or Unload removes it.
        /// </summary>
        private static Dictionary<string, Component> mLoadedComponent = new Dictionary<string, Component>();
        /// <summary>
        /// Registered types by full name, filled by Add and emptied per type by Unload;
        /// GetComponent can only build names found here.
        /// </summary>
        private static Dictionary<string, ComponentInfo> mComponents = new Dictionary<string, ComponentInfo>();
        private class ComponentInfo
        {
            public Type Type;
            public string AssemblyFile;
            public ComponentInfo(Type Type, string AssemblyFile)
            {
                this.Type = Type;
                this.AssemblyFile = AssemblyFile;
            }
        }

        /// <summary>
        /// The values are separate bits, so GetComponents tests each one with a bitwise AND.
        /// </summary>
        [Browsable(false),EditorBrowsable(EditorBrowsableState.Never)]
        private enum COMPONENT_LIST
        {
            ALL = 1,
            MAIN_REGION = 2,
            SPECIAL_REGION = 4
        }

        /// <summary>
        /// Builds a new dictionary on each call. ALL takes every entry; MAIN_REGION takes types
        /// that do not implement NoMainRegion; SPECIAL_REGION takes types that implement
        /// SpecialRegion. For example, with MAIN_REGION (2), ALL &amp; 2 is 0, MAIN_REGION &amp; 2
        /// is 2, so a type passes only when it lacks NoMainRegion.
        /// </summary>
        private static Dictionary<string, Type> GetComponents(COMPONENT_LIST ComponentList)
        {
            Dictionary<string,Type> nc = new Dictionary<string,Type>();
            foreach (KeyValuePair<string, ComponentInfo> Item in mComponents)
            {
                if (Convert.ToBoolean(ComponentList & COMPONENT_LIST.ALL) || ((Convert.ToDouble(ComponentList & COMPONENT_LIST.MAIN_REGION) > 0) && (Item.Value.Type.GetInterface(typeof(MelmeZo.Interfaces.NoMainRegion).FullName) == null) || ((Convert.ToDouble(ComponentList & COMPONENT_LIST.SPECIAL_REGION) > 0) && (Item.Value.Type.GetInterface(typeof(MelmeZo.Interfaces.SpecialRegion).FullName) != null))))
                {
                        nc.Add(Item.Key, Item.Value.Type);
                }
            }
            return nc;
        }
        /// <summary>
        /// 컴포넌트를 호출합니다 (닫혀있던 컴포넌트는 셋팅을 자동으로 읽어옵니다.)
        /// </summary>
        /// <param name="ComponentFullName">컴포넌트 전체 이름을 입력하십시오</param>
        public static Component GetComponent(string ComponentFullName)
        {
            // Returning early here keeps a null key away from the dictionaries, whose lookups
            // throw on null.
            if (ComponentFullName == null)
            {
                return null;
            }
            // A cached instance is returned even if it has been disposed; only Load and Loaded
            // check for disposal.
            if (!mLoadedComponent.ContainsKey(ComponentFullName))
            {
                
                if (!mComponents.ContainsKey(ComponentFullName))
                {
                    return null;
                }
                ComponentInfo Info = mComponents[ComponentFullName];
                Component Item;
                try
                {
                    // Needs a public parameterless constructor; any failure here or below ends in
                    // the catch block.
                    Item = (Component)Activator.CreateInstance(Info.Type);
                    Item.AssemblyFile = Info.AssemblyFile;
                    // Saved settings are read only when the component declares at least one config
                    // element.
                    if (Item.Config.Count > 0)
                        Runtime._DeSerializeComponent(Item);
                    
                    // FullScreen components fill the form's client area; all others take the
                    // bounds of the skin's MAIN region.
                    if (Info.Type.GetInterface(typeof(MelmeZo.Interfaces.FullScreen).FullName) == null)
                        Item.Bounds = Skin.Current.Regions["MAIN"].Bounds;
                    else
                        Item.Bounds = Runtime.Form.ClientRectangle;
                    // OnLoaded runs before the instance is cached, so if it throws, nothing is
                    // stored and the next call builds a new instance.
                    Item.OnLoaded(new EventArgs());
                    mLoadedComponent.Add(ComponentFullName, Item);
                }
                catch (Exception ex)
                {
                    // The error goes to the shared handler and the caller gets null.
                    ExceptionHandler.ThrowException(null, ex);
                    return null;
                }
                return Item;
            }
            return mLoadedComponent[ComponentFullName];
        }
        
        public static void Add(string AssemblyPath, string ComponentFullName, Type type)
        {
            // Dictionary.Add throws ArgumentException when the full name is already registered, so
            // a type must be unloaded before it is added again.
            mComponents.Add(ComponentFullName, new ComponentInfo(type, AssemblyPath));
        }
        /// <summary>  
        /// 컴포넌트를 호출합니다 (닫혀있던 컴포넌트는 셋팅을 자동으로 읽어옵니다.)
        /// </summary>
        /// <param name="ComponentFullName">컴포넌트 전체 이름을 입력하십시오</param>
        /// <param name="OpenInBackground">숨김 상태로 호출 여부</param>
        /// <returns>호출에 실패하거나 존재하지 않을 경우 null를 리턴합니다.</returns>
        [Browsable(false), EditorBrowsable(EditorBrowsableState.Never)]
        public static Component Load(string ComponentFullName, bool OpenInBackground)
        {
            // A disposed cached instance is removed here so that GetComponent, which does not
            // check disposal, builds a new one.
            Component Item = null;
            // 생성해놓았는지 검사
            if (mLoadedComponent.ContainsKey(ComponentFullName))
            {
                Item = mLoadedComponent[ComponentFullName];
                // 컴포넌트가 해제되었는지 검사
                if (Item.IsDisposed)
                {
                    Item = null;
                    mLoadedComponent.Remove(ComponentFullName);
                }
            }
            if (Item == null)
            {
                Item = GetComponent(ComponentFullName);
            }
            // In background mode the instance is created or reused but not shown, parented or made
            // current.
            if (!OpenInBackground)
            {
                if (Item != null && !Item.IsDisposed)
                {
                    Current = Item;
                    // The parent is set before Visible and BringToFront so the z-order change
                    // applies among the form's children.
                    Item.Parent = Runtime.Form;
                    Item.Visible = true;
                    Item.BringToFront();
                    Runtime.Form.ActiveControl = Item;
                    // Passing the component itself as the start control selects its first tab-stop
                    // child, nested ones included; with no children the component takes focus
                    // itself.
                    if (Item.Controls.Count > 0)
                        Item.SelectNextControl(Item, true, true, true, true);
                    else
                        Item.Focus();

                }
            }
            return Item;
        }
        /// <summary>  
        /// 컴포넌트를 호출합니다 (닫혀있던 컴포넌트는 셋팅을 자동으로 읽어옵니다.)
        /// </summary>
        /// <param name="ComponentFullName">컴포넌트 전체 이름을 입력하십시오</param>
        /// <returns>호출에 실패하거나 존재하지 않을 경우 null를 리턴합니다.</returns>
        [Browsable(false), EditorBrowsable(EditorBrowsableState.Never)]
        public static Component Load(string ComponentFullName)
        {
            return Load(ComponentFullName, false);
        }
        /// <summary>
        /// 현재 열려있는 컴포넌트를 가져옵니다.
        /// </summary>
        public static Component Current
        {
            get
            {
                // A null, disposed or hidden current component is cleared, then the getter falls
                // back first to the form's active control and then to the loaded components.
                if (mCurrentComponent == null || mCurrentComponent.IsDisposed || !mCurrentComponent.Visible)
                {
                    mCurrentComponent = null;
                }
                if (mCurrentComponent == null && Runtime.Form.ActiveControl is Component)
                {
                    mCurrentComponent = (Component)Runtime.Form.ActiveControl;
                }
                if (mCurrentComponent == null)
                {
                    // The loop does not stop at the first match, so the last loaded component
                    // without NoMainRegion that the enumeration yields wins; the result can still
                    // be null.
                    foreach (KeyValuePair<string, Component> Item in mLoadedComponent)
                    {
                        if (Item.Value.GetType().GetInterface(typeof(MelmeZo.Interfaces.NoMainRegion).FullName) == null)
                        {
                            mCurrentComponent = Item.Value;
                        }
                    }
                }
                return mCurrentComponent;
            }
            set
            {
                mCurrentComponent = value;
            }
        }

        /// <summary>
        /// 현재 호출된 컴포넌트를 열거합니다.
        /// </summary>
        public static Dictionary<string, Component> Loaded
        {
            get
            {
                // Keys are gathered first because entries cannot be removed while the dictionary
                // is being enumerated.
                List<string> list = new List<string>();
                foreach (KeyValuePair<string, Component> Item in mLoadedComponent)
                {
                    if (Item.Value.IsDisposed)
                    {
                        list.Add(Item.Key);
                    }
                }
                foreach (string ComponentName in list)
                {
                    mLoadedComponent.Remove(ComponentName);
                }
                // Returns the internal dictionary itself, so changes made by callers change the
                // registry.
                return mLoadedComponent;
            }
        }
        /// <summary>
        /// 메인 컴포넌트로 설정될 수 있는 컴포넌트의 열거
        /// </summary>
        public static Dictionary<string, Type> MainComponents
        {
            get
            {
                // The listing properties each build a new dictionary of registered types; they do
                // not create instances.
                return GetComponents(COMPONENT_LIST.MAIN_REGION);
            }
        }
        /// <summary>
        /// 프로그램 내에 전체 컴포넌트 열거
        /// </summary>
        public static Dictionary<string, Type> All
        {
            get
            {
                return GetComponents(COMPONENT_LIST.ALL);
            }
        }
        public static Dictionary<string, Type> RegionComponents
        {
            get
            {
                return GetComponents(COMPONENT_LIST.SPECIAL_REGION);
            }
        }
        /// <summary>
        /// 해당 컴포넌트가 포함된 AssemblyFile 명을 리턴합니다.
        /// </summary>
        /// <param name="Component">컴포넌트</param>
        /// <returns>AssemblyFile 명</returns>
        public static string AssemblyFile(Type Component)
        {
            if (mComponents.ContainsKey(Component.FullName))
                return mComponents[Component.FullName].AssemblyFile;
            return null;
        }
        /// <summary>
        /// 해당 컴포넌트가 포함된 AssemblyFile 명을 리턴합니다.
        /// </summary>
        /// <param name="Component">컴포넌트 전체 경로명(ex, MelmeZo.Forms.Sample)</param>
        /// <returns>AssemblyFile 명</returns>
        public static string AssemblyFile(string Component)
        {
            if (mComponents.ContainsKey(Component))
                return mComponents[Component].AssemblyFile;
            return null;
        }

        /// <summary>
        /// 해당 타입의 컴포넌트를 언로드합니다
        /// </summary>
        /// <param name="type">언로드할 컴포넌트</param>
        public static void Unload(Type type)
        {
            // Removes the registration, then closes, disposes and forgets any live instance;
            // GetComponent returns null for this name until Add registers it again.
            if (mComponents.ContainsKey(type.FullName))
            {
                mComponents.Remove(type.FullName);
            }
            if (mLoadedComponent.ContainsKey(type.FullName))
            {
                Component comp = mLoadedComponent[type.FullName];
                comp.Close();
                comp.Dispose();
                mLoadedComponent.Remove(type.FullName);
                GC.Collect();
            }
        }
    }
}
