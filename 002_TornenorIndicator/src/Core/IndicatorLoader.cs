/*
 * Keeps one process-wide registry of indicator classes, found by reflection in this assembly and
 * in every file of the Indicator folder under the current working directory. Instance builds the
 * registry once, under a lock. Init asks GetIndicatorListViaType for concrete IndicatorBase types
 * and maps each one by the Name of its IndicatorAttribute. CreateIndicator later turns such a name
 * into a new object through Activator. The static FromDll and FromAssembly methods bypass the
 * registry and build one type by its full name from a given file or assembly. Instance must run
 * before any registry lookup, since only it fills the collections.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.IO;
using Tornenor.Base.API;
using Tornenor.Base.Common;

namespace Tornenor.Indicator.Core
{
    public class IndicatorLoader
    {
        /// <summary>
        /// Relative folder name, so DirectoryInfo resolves it against the process's current working
        /// directory, not the application folder.
        /// </summary>
        private const string IndictorPath = "Indicator";

        /// <summary>
        /// volatile so that the reference written inside the lock is seen by threads reading it in
        /// the unlocked outer check.
        /// </summary>
        private static volatile IndicatorLoader _instance;
        private static readonly object Locked = new object();

        /// <summary>
        /// Every concrete IndicatorBase type found, whether or not it carries an
        /// IndicatorAttribute.
        /// </summary>
        public List<Type> IndicatorCollection { get; private set; }
        /// <summary>
        /// Maps attribute name to type. When two types share a name, the first one scanned is kept,
        /// and this assembly is scanned before the folder files.
        /// </summary>
        public Dictionary<string, Type> IndicatorDictionary { get; private set; }

        private IndicatorLoader()
        {

        }

        public static IndicatorLoader Instance()
        {
            // Fast path: once the registry exists, callers return without taking the lock.
            if (_instance == null)
            {
                lock (Locked)
                {
                    // The second check inside the lock stops a thread that waited on the lock from
                    // building a second registry.
                    if (_instance == null)
                    {
                        var loader = new IndicatorLoader { IndicatorCollection = new List<Type>(), IndicatorDictionary = new Dictionary<string, Type>() };
                        // The registry is filled before it is stored in _instance, so a thread
                        // passing the outer check without the lock only sees it complete.
                        loader.Init();
                        _instance = loader;
                        //实例化单例配置文件加载类
                        IndicatorConfiguration.Instance();
                    }
                }
            }

            return _instance;
        }

        private  void Init()
        {
            var types = GetIndicatorListViaType<IndicatorBase>();
            foreach (var type in types)
            {
                // inherit is false, so only attributes declared on the class itself count; a
                // subclass of a registered indicator needs its own attribute to be found by name.
                var attrs = Attribute.GetCustomAttributes(type, false);
                foreach (var attr in attrs)
                {
                    var indicatorAttribute = attr as IndicatorAttribute;
                    // The as cast skips unrelated attributes, and ContainsKey keeps the first type
                    // for a repeated name instead of letting Dictionary.Add throw.
                    if (indicatorAttribute != null && !IndicatorDictionary.ContainsKey(indicatorAttribute.Name))
                        IndicatorDictionary.Add(indicatorAttribute.Name, type);
                }
            }
            // The directory scan runs again here, so the collection also holds types that have no
            // attribute.
            IndicatorCollection.AddRange(GetIndicatorListViaType<IndicatorBase>());
        }

        /// <summary>
        /// 根据类型反射加载指标。默认认为类型：
        /// 1. 有默认构造函数
        /// 2. 实现IIndicator接口
        /// </summary>
        /// <param name="name">指标名称</param>
        /// <param name="args">类构造函数参数列表</param>
        /// <returns></returns>
        public IIndicator CreateIndicator(string name, object[] args)
        {
            // An unknown name gives null rather than an exception. Lookups are case-sensitive,
            // because the dictionary uses the default string comparer.
            if (!IndicatorDictionary.ContainsKey(name))
                return null;

            var type = IndicatorDictionary[name];

            // Activator picks the public constructor whose parameters match args, so an empty
            // array needs a parameterless one. The indicators in this document declare only a
            // constructor taking an IBarCollection, so they need args holding one.
            if (args == null)
                args = new object[0];

            IIndicator indicator = (IIndicator)Activator.CreateInstance(type, args);
            // Blank names are filled from the type. DirectionalMovementIndex, whose Name starts
            // null, gets Name "DirectionalMovementIndex" and FullName
            // "Tornenor.Indicator.DirectionalMovementIndex".
            if (string.IsNullOrEmpty(indicator.Name))
                indicator.Name = type.Name;
            if (string.IsNullOrEmpty(indicator.FullName))
                indicator.FullName = type.FullName;

            return indicator;
        }

        /// <summary>
        /// 反射创建指标
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public IIndicator CreateIndicator(string name)
        {

            // Same as passing no constructor arguments, so it only succeeds for types with a
            // parameterless constructor.
            return CreateIndicator(name, new object[0]);
        }

        /// <summary>
        /// 获取类型
        /// </summary>
        /// <param name="indicatorName"></param>
        /// <returns></returns>
        public Type GetIndicatorType(string indicatorName)
        {
            // Reads through Instance(), which returns this same object once it exists; an unknown
            // name gives null.
            if (Instance().IndicatorDictionary.ContainsKey(indicatorName))
            {
                return Instance().IndicatorDictionary[indicatorName];
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// 指标是否主图指标
        /// </summary>
        /// <param name="indicatorName"></param>
        /// <returns></returns>
        public bool IsIndicatorPrimary(String indicatorName)
        {
            // Unlike GetIndicatorType, an unknown name throws WfException here. A known type
            // without an IndicatorAttribute counts as not primary.
            Type type = GetIndicatorType(indicatorName);
            if (type == null)
            {
                throw new WfException("指标类型不存在");
            }
            else
            {
                Attribute arrritbute = Attribute.GetCustomAttribute(type, typeof(IndicatorAttribute), false);
                return arrritbute != null && ((IndicatorAttribute)arrritbute).IsPrimary;
            }
        }

        /// <summary>
        /// 反射方法调用dll类方式
        /// （dll文件不能导入进来，否则会从引用文件加载类型，造成初始化不起作用）
        /// 1、加载文件
        /// 2、创建实例
        /// </summary>
        /// <param name="fullname"></param>
        /// <param name="dllname"></param>
        /// <returns></returns>
        public static IIndicator FromDll(String fullname, String dllname, DebugDelegate deb)
        {
            try
            {
                // Any failure while reading, loading or creating is reported to deb as message
                // plus stack trace when deb is given, and the caller gets null.
                return FromDll(fullname, dllname);
            }
            catch (Exception ex)
            {
                if (deb != null) deb(ex.Message + ex.StackTrace);
            }
            return null;
        }

        /// <summary>
        /// 反射方法调用dll类方式(dll文件
        /// 1、加载文件
        /// 2、创建实例
        /// </summary>
        /// <param name="fullname"></param>
        /// <param name="dllname"></param>
        /// <returns></returns>
        public static IIndicator FromDll(String fullname, String dllname)
        {
            //加载文件
            byte[] assemblyBytes = LoadFile(dllname);
            // Loading from bytes means the file is already closed again by LoadFile, and every
            // call yields a new, separate assembly instance, even for the same file.
            Assembly assembly = Assembly.Load(assemblyBytes);
            return FromAssembly(assembly, fullname);
        }

        /// <summary>
        /// 反射方法调用dll类方式
        /// （dll文件不能导入进来，否则会从引用文件加载类型，造成初始化不起作用）
        /// 1、加载类型
        /// 2、创建实例
        /// </summary>
        /// <param name="assembly"></param>
        /// <param name="fullname"></param>
        /// <returns></returns>
        public static IIndicator FromAssembly(Assembly assembly, String fullname, DebugDelegate deb)
        {
            try
            {
                // Wraps the throwing overload the same way FromDll does: any exception goes to deb
                // and null is returned.
                return FromAssembly(assembly, fullname);
            }
            catch (Exception ex)
            {
                if (deb != null) deb(ex.Message + ex.StackTrace);
            }
            return null;
        }

        /// <summary>
        /// 反射方法调用dll类方式(dll文件不能导入进来，否则会从引用文件加载类型，造成初始化不起作用）
        /// 1、加载类型
        /// 2、创建实例
        /// </summary>
        /// <param name="assembly"></param>
        /// <param name="fullname"></param>
        /// <returns></returns>
        public static IIndicator FromAssembly(Assembly assembly, String fullname)
        {
            //加载类型
            Type typeI = assembly.GetType(fullname, true, true);
            //创建实例
            object[] args = new object[0];
            // typeI comes from a case-insensitive lookup that throws when fullname is not in the
            // assembly. The empty argument array needs a public parameterless constructor, and the
            // cast throws if the type does not implement IIndicator.
            IIndicator objI = (IIndicator)Activator.CreateInstance(typeI, args);
            // Blank Name and FullName are filled from the type, as in CreateIndicator.
            if (string.IsNullOrEmpty(objI.Name))
                objI.Name = typeI.Name;
            if (string.IsNullOrEmpty(objI.FullName))
                objI.FullName = typeI.FullName;

            return objI;
        }

        /// <summary>
        /// 根据文件名加载文件
        /// </summary>
        /// <param name="filename"></param>
        /// <returns></returns>
        private static byte[] LoadFile(String filename)
        {
            // FileShare.ReadWrite lets the file be opened even while other handles hold it for
            // reading or writing. The int cast limits the file size to int.MaxValue bytes.
            FileStream fs = new FileStream(filename, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
            byte[] buffer = new byte[(int)fs.Length];
            fs.Read(buffer, 0, buffer.Length);
            fs.Close();
            return buffer;
        }

        /// <summary>
        /// 加载目录下dll中实现t类型的指标类列表
        /// </summary>
        /// <typeparam name="T">指标类型</typeparam>
        /// <returns></returns>
        public static IEnumerable<Type> GetIndicatorListViaType<T>()
        {
            // Narrows the IIndicator types already found to those assignable to T. It drops
            // abstract classes and interfaces, which Type.IsAbstract also reports as abstract.
            return GetIndicatorListFromPath(IndictorPath).Where(type => typeof(T).IsAssignableFrom(type) && !type.IsAbstract);
        }

        /// <summary>
        /// 加载目录下dll中实现IIndicator的指标类列表
        /// </summary>
        /// <returns></returns>
        public static IEnumerable<Type> GetIndicatorListFromPath(string filepath = IndictorPath)
        {
            List<Type> types = new List<Type>();

            //先加载本身
            Assembly asm = Assembly.GetExecutingAssembly();
            // This library's own indicator types come first, which is why they win name clashes in
            // Init.
            types.AddRange(GetIndicatorList(asm));

            //遍历当前目录下的dll
            DirectoryInfo dictory = new DirectoryInfo(filepath);
            // A missing folder is not an error; the result then holds only this assembly's types.
            if (dictory.Exists)
            {
                // Only the folder's top level is read, and every file is tried regardless of
                // extension. Files that are not loadable assemblies add nothing.
                foreach (FileInfo file in dictory.GetFiles())//遍历文件
                {
                    types.AddRange(GetIndicatorList(file.FullName));
                }
            }

            return types;
        }

        /// <summary>
        /// 从dll文件加载所有实现IIndicator的指标集
        /// </summary>
        /// <param name="dllfilepath">dll文件全路径</param>
        /// <returns></returns>
        public static IEnumerable<Type> GetIndicatorList(string dllfilepath)
        {
            List<Type> types = new List<Type>();
            // A missing file, or one that Assembly.LoadFile rejects, gives an empty list instead
            // of an exception.
            if (!File.Exists(dllfilepath)) return types;

            Assembly asmb;
            try
            {
                asmb = Assembly.LoadFile(dllfilepath);
            }
            catch (Exception)
            {
                return types;
            }

            return GetIndicatorList(asmb);
        }

        /// <summary>
        /// 从程序集加载所有实现IIndicator的指标集
        /// </summary>
        /// <param name="assembly">程序集</param>
        /// <param name="deb"></param>
        /// <returns></returns>
        public static IEnumerable<Type> GetIndicatorList(Assembly assembly, DebugDelegate deb = null)
        {
            List<Type> types = new List<Type>();
            try
            {
                // If some types can't be loaded, for example IndicatorOut where WPF is missing, the
                // types that did load are still searched.
                Type[] assemblys;
                try
                {
                    assemblys = assembly.GetTypes(); //得到所有Types
                }
                catch (ReflectionTypeLoadException ex)
                {
                    // ex.Types holds null for each type that failed to load, so those entries are
                    // removed before the search.
                    assemblys = ex.Types.Where(type => type != null).ToArray();
                }

                for (var i = 0; i < assemblys.GetLength(0); i++) //遍历Type[]
                {
                    if (IsIndicator(assemblys[i]))
                    {
                        types.Add(assemblys[i]);
                    }
                }
            }
            catch (Exception ex)
            {
                // Any other failure is only reported to deb; the types already collected are still
                // returned.
                if (deb != null) deb(ex.Message + ex.StackTrace);
            }
            return types;
        }

        private static bool IsIndicator(Type type)
        {
            // Matches classes, interfaces and abstract types alike; GetIndicatorListViaType
            // filters abstract ones out afterwards.
            return typeof(IIndicator).IsAssignableFrom(type);
        }
    }
}
