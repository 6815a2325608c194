/*
 * Static events let code raise notifications without a reference to the handlers: invalid data
 * positions for a data type, loading a hex byte provider, and a progress bar's value and maximum.
 * Each On method invokes its event only when a handler is attached, so raising one with no
 * subscribers does nothing.
 */
using System;
using System.Collections.Generic;

namespace belmeto
{
    public class DelegateCollection
    {
        public delegate void MarkInvalidDataHandler(List<Int64> poses, DataType dataType);
        public static event MarkInvalidDataHandler MarkInvalidData;
        public static void OnMarkInvalidData(List<Int64> poses, DataType dataType)
        {
            if (DelegateCollection.MarkInvalidData != null)
            {
                DelegateCollection.MarkInvalidData(poses, dataType);
            }
        }

        public static event Action<DataType> LoadHexByteProvider;
        public static void OnLoadHexByteProvider(DataType dataType)
        {
            if (LoadHexByteProvider != null)
            {
                LoadHexByteProvider(dataType);
            }
        }

        public static event Action<int> SetProcessBar;
        public static void OnSetProcessBar(int value)
        {
            if (SetProcessBar != null)
            {
                SetProcessBar(value);
            }
        }

        public static event Action<int> SetProcessBarMax;
        public static void OnSetProcessBarMax(int value)
        {
            if (SetProcessBarMax != null)
            {
                SetProcessBarMax(value);
            }
        }
    }
}
