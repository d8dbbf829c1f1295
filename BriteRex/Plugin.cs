/*
 * Acts as an SMath numeric-evaluation add-in that passes the actual work to a separately loaded
 * library. Initialize logs runtime details. Outside Mono, it then loads the DLL chosen by pointer
 * size, calls the static Initialize on its BriteRex.Manager type, and adopts that type's public
 * static TermInfos list as the set of handled functions. NumericEvaluation matches an incoming
 * term against that list and relays the call to Manager through reflection. Initialize must run
 * first, because _functions is only created there.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;
using SMath.Manager;
using SMath.Math;
using SMath.Math.Numeric;

namespace BriteRex
{
    public class Plugin: IPluginMathNumericEvaluation
    {
    
        #region Propiedades
        #region Rutina de tracabilidad en C#
        /// <summary>
        /// Prefixes a timestamp, appends a newline and adds the line to LogFile in UTF-8. A failed
        /// write is ignored.
        /// </summary>
        private static void Log(string text) {
            text = string.Format("{0:dd.MM.yyyy HH:mm:ss} {1}{2}", DateTime.Now, text, Environment.NewLine);
            try {
                File.AppendAllText(LogFile, text, Encoding.UTF8);
            } catch { }
        }

        /// <summary>
        /// Applies list with string.Format before the timestamping overload. A format string whose
        /// placeholders don't match list throws here, outside that catch.
        /// </summary>
        private static void Log(string format, params object[] list) {
            Log(string.Format(format, list));
        }

        internal static void LogInfo(string text) {
            Log("[INFO ] " + text);
        }

        /// <summary>
        /// The tag is prepended to the format string itself, so any braces in the tag would act as
        /// placeholders.
        /// </summary>
        internal static void LogInfo(string format, params object[] list) {
            Log("[INFO ] " + format, list);
        }

        internal static void LogError(string text) {
            Log("[ERROR] " + text);
        }

        internal static void LogError(string format, params object[] list) {
            Log("[ERROR] " + format, list);
        }
        #endregion

        internal static Assembly ExecAssembly {
            get { return Assembly.GetExecutingAssembly(); }
        }

        internal static string AssemblyDirectory {
            // CodeBase is a URI, so it goes through Uri.LocalPath to get a file-system path before
            // the folder is taken.
            get { return Path.GetDirectoryName(new Uri(ExecAssembly.CodeBase).LocalPath); }
        }

        internal static string AssemblyFileName {
            get { return Path.GetFileName(new Uri(ExecAssembly.CodeBase).LocalPath); }
        }

        internal static string LogFile {
            // The log sits next to the add-in and shares its base name, so an assembly
            // BriteRex.dll writes BriteRex.log.
            get { return Path.Combine(AssemblyDirectory, Path.GetFileNameWithoutExtension(AssemblyFileName) + ".log"); }
        }

        internal static string AssemblyTitle {
            get {
                // Falls back to the file name without extension when the assembly has no
                // AssemblyTitleAttribute.
                return ExecAssembly.GetCustomAttributes(false).OfType<AssemblyTitleAttribute>().FirstOrDefault()?.Title ?? Path.GetFileNameWithoutExtension(AssemblyFileName);
            }
        }

        public static string MelvodorLibrary {
            // The pointer size picks the library: 8 bytes loads melvodor64.dll, otherwise
            // melvodor32.dll, which must sit in the add-in's folder.
            get { return Path.Combine(AssemblyDirectory, "melvodor" + (Marshal.SizeOf(typeof (IntPtr)) == 8 ? "64" : "32") + ".dll"); }
        }
        #endregion

        public static bool IsRunningOnMono {
            // Detects Mono by the presence of the Mono.Runtime type.
            get { return Type.GetType("Mono.Runtime") != null; }
        }

        #region Declaraciones
        /// <summary>
        /// Stays null on Mono or when loading fails, and NumericEvaluation then declines every
        /// term.
        /// </summary>
        private Type _manager ;
        private List<TermInfo> _functions;
        #endregion

        #region Funciones
        public TermInfo[] GetTermsHandled(SessionProfile sessionProfile) {
            return _functions.ToArray();
        }

        public void Initialize() {
            // Registrar información de la versión, etc
            var is64 = Marshal.SizeOf(typeof (IntPtr)) == 8;
            var version = ExecAssembly.GetName().Version;
            var year2K = new DateTime(2000, 1, 1);
            // Build counts days since the start of 2000 and Revision counts two-second units. For
            // example, Revision 1800 adds 3600 seconds, one hour.
            var build = year2K.AddDays(version.Build);
            var revision = build.AddSeconds(version.Revision*2);

            string[] info = {
                                "OS: " + Environment.OSVersion,
                                ".Net: " + Environment.Version,
                                (is64 ? "64" : "32") + "-bit",
                                $"{AssemblyTitle}, version {version}, {revision:dd-MMM-yyyy HH:mm:ss}",
                            };

            var id = "[Plugin.Initialize()]";
            foreach (var item in info) {
                LogInfo(id + " " + item);
            }

            // Inicializar variables internas
            _functions = new List<TermInfo>();

            // Errors while loading or calling Manager are only logged, so the add-in still comes
            // up with whatever _functions held at that point.
            try {
                if (!IsRunningOnMono) {
                    // cargar el Pdll obteniendo el nombre de la Dll principal
                    Assembly asm = Assembly.LoadFile(MelvodorLibrary);
                    // GetType returns null when the name is absent, and the InvokeMember below
                    // then throws into the catch.
                    _manager = asm.GetType("BriteRex.Manager");

                    // invocar un método estático de la clase "Manager"
                    _manager.InvokeMember("Initialize", BindingFlags.Public | BindingFlags.Static | BindingFlags.InvokeMethod, null, null, null);

                    // si llegamos aquí, es que todo ha ido bien y tenemos los identificadores asignados por manager
                    // leer los valores asignados e inicializar nuestra lista
                    var fieldInfo = _manager.GetField("TermInfos", BindingFlags.Public | BindingFlags.Static | BindingFlags.GetField);
                    // Without a TermInfos field the empty list is kept and no functions are
                    // reported.
                    if (fieldInfo != null) {
                        _functions = (List<TermInfo>)fieldInfo.GetValue(null);
                    }

                    foreach (var item in _functions) {
                        LogInfo($"{id} {item.Text}({item.ArgsCount}) - {item.Description}");
                    }
                }
            } catch (Exception e) {
                LogError(id + " " + e.Message);
            }

            // Reached after the catch too, so this line also follows a logged error.
            LogInfo($"{id} Successfully. {_functions.Count} function(s) loaded.");
        }

        public bool NumericEvaluation(Term value, TNumber[] args, ref TNumber result) {
            // comprobar es que realmente manejamos este "término"
            var termKey = new { Name = value.Text, value.Type, value.ArgsCount };
            var found = _functions.Find(f => termKey.Equals(new { Name = f.Text, f.Type, f.ArgsCount }));
            if (found == null) {
                return false;
            }

            if (_manager == null) {
                return false;
            }

            var handled = false;
            try {
                // llamar a la función que calcula en la clase "Manager" dentro de la librería
                object[] param = { value, args, result };
                handled = (bool)_manager.InvokeMember("NumericEvaluation", BindingFlags.Public | BindingFlags.Static | BindingFlags.InvokeMethod, null, null, param);
                result = (TNumber)param[2];
            } catch (Exception e) {
                // Reflection wraps exceptions raised inside Manager, so the inner message is used
                // when present. It is logged and rethrown as a plain Exception carrying just that
                // text.
                var msg = e.InnerException == null ? e.Message : e.InnerException.Message;
                LogError("[Plugin.NumericEvaluation()] {0}({1}) {2}", value.Text, value.ArgsCount, msg);
                throw new Exception(msg);
            }

            // El cálculo de la función ha ido bien
            // devolvemos el valor "true" y sustituimos el resultado
            return handled;
        }

        public void Dispose() {
            // Registrar instrucciones para liberar los objetos y liberar la DLL de MELVODOR
            try {
                // Only called when the library type was obtained. If FreeResources throws, the
                // catch skips the log deletion and the file is kept.
                _manager?.InvokeMember("FreeResources", BindingFlags.Public | BindingFlags.Static | BindingFlags.InvokeMethod, null, null, null);
                if (File.Exists(LogFile)) {
                    File.Delete(LogFile);
                }
            } catch { }
        }
        #endregion
    
    }
}
