/*
 * Bundles several exceptions into one, as when opening a DiskStream fails and closing it then
 * fails too.
 */
using System;
using System.Collections.Generic;
using System.Collections;

namespace MxDrivePackage
{
    public class ExceptionList : Exception
    {
        IEnumerable<Exception> _exceptions;

        public ExceptionList(IEnumerable<Exception> exceptions)
        {
            this._exceptions = exceptions;
        }

        public IEnumerable<Exception> Exceptions
        {
            get { return _exceptions; }
        }


        /// <summary>
        /// Appends each held exception's text after the base text, in list order and with no
        /// separator.
        /// </summary>
        public override string ToString()
        {
            var result = base.ToString();

            foreach (var ex in this.Exceptions)
            {
                result += ex.ToString();
            }

            return result;
        }
    }
}
