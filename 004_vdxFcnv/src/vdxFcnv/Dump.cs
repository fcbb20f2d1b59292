/*
 * StartUp getter always returns true; assignments are silently ignored.
 */
using System;

namespace vdxFcnv {
    public static class Dump {
        public static Boolean StartUp {
            get {
            
                return true;
            }
            set {

            }
        }
    }
}
