// Stands in for the Android host app: java.lang.Class, as far as the game asks an object's class.
using UnityEngine;

namespace AndroidHost {
    [JavaClass("java.lang.Class")]
    internal class JavaLangClass {
        private string mName;

        public JavaLangClass(string name) {
            this.mName = name;
        }

        public string getCanonicalName() {
            return this.mName;
        }
    }
}
