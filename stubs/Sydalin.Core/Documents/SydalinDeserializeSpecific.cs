// Stand-in for Sydalin.Core.Documents.SydalinDeserializeSpecific (outside editor): plain stand-in, the editor's document-specific load steps; src/ uses none of them.
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Common.Core.Interfaces;
using Common.Infrastructure.Common;
using Common.Infrastructure.Enums;
using Common.Infrastructure.Extensions;
using PListNet.Nodes;

namespace Sydalin.Core.Documents
{
    public class SydalinDeserializeSpecific : IDeserializeSpecific<ISydalinImageDocument>
    {
        public SydalinDeserializeSpecific(IImageLoader imageLoader)
        {
        }
    }
}
