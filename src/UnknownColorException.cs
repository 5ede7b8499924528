/*
 * An exception type with no message and no extra data.
 */
using System;

namespace Img4Dat {
    class UnknownColorException : Exception {
        public UnknownColorException() { }
    }
}
