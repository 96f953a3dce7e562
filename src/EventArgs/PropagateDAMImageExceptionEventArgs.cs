using System;
using Common.Core.Interfaces;
using Sydalin.DAM.Core.Models;

namespace Sydalin.DAM.Core.EventArgs
{
    /// <summary>
    /// A failure while loading or processing an image, with the file and the image model.
    /// </summary>
    public class PropagateDAMImageExceptionEventArgs : IPropagateExceptionEventArgs<IDAMImageModel>
    {
        public Exception Exception { get; set; }

        public string FileName { get; set; }

        public IDAMImageModel Model { get; set; }

        public PropagateDAMImageExceptionEventArgs()
        {
        }

        public PropagateDAMImageExceptionEventArgs(string filePath, IDAMImageModel model)
        {
            FileName = filePath;
            Model = model;
        }
    }
}
