// Stand-in for how .NET's web encoder receives requests, where Mono's differs: Mono's throws on a request
// without a body or Content-Type, or whose body can't be read, while receiving it, outside any operation
// (which ends the whole service process, or drops the connection without an answer).
using System.IO;
using System.ServiceModel.Dispatcher;

namespace System.ServiceModel.Channels
{
    /// <summary>
    /// Wraps a binding's message encoder so that a PUT or POST without a body or without a Content-Type
    /// (e.g. PUT /TabOrder/Reset) reaches its operation as an empty message, and one whose body can't be read
    /// reaches it as an empty message carrying the failure, which RequestErrorFormatter answers with 400.
    /// </summary>
    public class EmptyBodyEncodingBindingElement : MessageEncodingBindingElement
    {
        private readonly MessageEncodingBindingElement _inner;

        public EmptyBodyEncodingBindingElement(MessageEncodingBindingElement inner)
        {
            _inner = inner;
        }

        /// <summary>The binding with its encoder wrapped (the binding itself when it already is).</summary>
        public static Binding Wrap(Binding binding)
        {
            var elements = binding.CreateBindingElements();
            var encoding = elements.Find<MessageEncodingBindingElement>();
            if (encoding == null || encoding is EmptyBodyEncodingBindingElement)
            {
                return binding;
            }
            elements[elements.IndexOf(encoding)] = new EmptyBodyEncodingBindingElement(encoding);
            return new CustomBinding(elements)
            {
                Name = binding.Name,
                Namespace = binding.Namespace,
                OpenTimeout = binding.OpenTimeout,
                CloseTimeout = binding.CloseTimeout,
                SendTimeout = binding.SendTimeout,
                ReceiveTimeout = binding.ReceiveTimeout
            };
        }

        public override MessageVersion MessageVersion
        {
            get { return _inner.MessageVersion; }
            set { _inner.MessageVersion = value; }
        }

        public override MessageEncoderFactory CreateMessageEncoderFactory()
        {
            return new Factory(_inner.CreateMessageEncoderFactory());
        }

        public override BindingElement Clone()
        {
            return new EmptyBodyEncodingBindingElement((MessageEncodingBindingElement)_inner.Clone());
        }

        public override T GetProperty<T>(BindingContext context)
        {
            return _inner.GetProperty<T>(context);
        }

        private sealed class Factory : MessageEncoderFactory
        {
            private readonly MessageEncoder _encoder;

            public Factory(MessageEncoderFactory inner)
            {
                _encoder = new Encoder(inner.Encoder);
            }

            public override MessageEncoder Encoder { get { return _encoder; } }

            public override MessageVersion MessageVersion { get { return _encoder.MessageVersion; } }
        }

        private sealed class Encoder : MessageEncoder
        {
            private readonly MessageEncoder _inner;

            public Encoder(MessageEncoder inner)
            {
                _inner = inner;
            }

            public override string ContentType { get { return _inner.ContentType; } }
            public override string MediaType { get { return _inner.MediaType; } }
            public override MessageVersion MessageVersion { get { return _inner.MessageVersion; } }

            public override bool IsContentTypeSupported(string contentType)
            {
                return contentType == null || _inner.IsContentTypeSupported(contentType);
            }

            public override Message ReadMessage(Stream stream, int maxSizeOfHeaders, string contentType)
            {
                Exception failure = null;
                int first = stream.ReadByte();
                if (first >= 0)
                {
                    try
                    {
                        return _inner.ReadMessage(new PrefixedStream((byte)first, stream), maxSizeOfHeaders, contentType);
                    }
                    catch (Exception ex)
                    {
                        failure = ex;
                    }
                }
                var message = Message.CreateMessage(MessageVersion.None, (string)null);
                message.Properties.Encoder = this;
                if (failure != null)
                {
                    message.Properties[RequestErrorFormatter.ReadFailureProperty] = failure;
                }
                return message;
            }

            public override Message ReadMessage(ArraySegment<byte> buffer, BufferManager bufferManager, string contentType)
            {
                return ReadMessage(new MemoryStream(buffer.Array, buffer.Offset, buffer.Count), int.MaxValue, contentType);
            }

            public override void WriteMessage(Message message, Stream stream)
            {
                _inner.WriteMessage(message, stream);
            }

            public override ArraySegment<byte> WriteMessage(Message message, int maxMessageSize, BufferManager bufferManager, int messageOffset)
            {
                return _inner.WriteMessage(message, maxMessageSize, bufferManager, messageOffset);
            }
        }

        /// <summary>A read-only stream giving one byte already read, then the rest of the stream it came from.</summary>
        private sealed class PrefixedStream : Stream
        {
            private readonly Stream _rest;
            private int _first;

            public PrefixedStream(byte first, Stream rest)
            {
                _first = first;
                _rest = rest;
            }

            public override int Read(byte[] buffer, int offset, int count)
            {
                if (_first < 0 || count == 0)
                {
                    return _rest.Read(buffer, offset, count);
                }
                buffer[offset] = (byte)_first;
                _first = -1;
                return 1;
            }

            public override bool CanRead { get { return true; } }
            public override bool CanSeek { get { return false; } }
            public override bool CanWrite { get { return false; } }
            public override long Length { get { throw new NotSupportedException(); } }
            public override long Position { get { throw new NotSupportedException(); } set { throw new NotSupportedException(); } }
            public override void Flush() { }
            public override long Seek(long offset, SeekOrigin origin) { throw new NotSupportedException(); }
            public override void SetLength(long value) { throw new NotSupportedException(); }
            public override void Write(byte[] buffer, int offset, int count) { throw new NotSupportedException(); }
        }
    }
}
