// Stand-in for Common.Core.Operations.Layers (outside editor framework): plain stand-in, the operation that hands the processed image to a print callback.
using System;
using System.Windows.Media.Imaging;

namespace Common.Core.Operations.Layers
{
    public class PrintOperation
    {
        public PrintOperation(Action<BitmapSource> callback)
        {
            Callback = callback;
        }

        public Action<BitmapSource> Callback { get; }
    }
}
