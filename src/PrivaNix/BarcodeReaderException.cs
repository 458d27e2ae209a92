/*
 * An exception that carries a numeric error code as its HResult alongside the message.
 */
using System;

namespace PrivaNix {

    public class BarcodeReaderException : Exception {
        internal BarcodeReaderException(int errorCode, string message) : base(message) 
		{
            HResult = errorCode;
        }
    }
}
