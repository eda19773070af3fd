#pragma warning disable 1591

namespace QUABETO.Utils.My {
    /// <summary>
    /// Modülünün My.Computer özelliklerini sağlar.
    /// </summary>
    [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Never)]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("MyTemplate", "8.0.0.0")]
    internal class MyComputer : Microsoft.VisualBasic.Devices.Computer {
        
        /// <summary>
        /// The body is empty, so construction is only the implicit base Computer constructor; the
        /// attributes hide it from IntelliSense and debugger stepping.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Never)]
        [global::System.Diagnostics.DebuggerHiddenAttribute()]
        public MyComputer() {
        }
    }
}

#pragma warning restore 1591
