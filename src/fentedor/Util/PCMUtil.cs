/*
 * Turns raw 16-bit mono PCM at 16000 Hz, in swapped byte order, into an AudioClip. The bytes are
 * swapped in pairs and given a 44-byte WAV header. AudioClipMaker then skips those 44 bytes and
 * scales each 16-bit sample to −1..1 for AudioClip.SetData.
 */
using UnityEngine;

namespace fentedor.Util
{
    public class PCMUtil
    {
        public static AudioClip ConvertToAudioClip (byte[] bytes)
        {
            var pcmBytes = _ConvertBytesEndian (bytes);
            // The sample count is half the byte count, one per 2-byte sample; for example, 32,000
            // bytes give 16,000 samples, which is one second at 16000 Hz. Offset 44 skips the
            // added header.
            return AudioClipMaker.Create ("Hello", pcmBytes, 44, AudioClipMaker.BIT_16, (int)(bytes.Length * 0.5f), 1, 16000, false);
        }
        
        /// <summary>
        /// Swaps each byte pair, turning big-endian samples into the little-endian order that WAV
        /// uses. The loop steps by two, so the input is expected to have an even length.
        /// </summary>
        protected static byte[] _ConvertBytesEndian (byte[] bytes)
        {
            byte[] result = new byte[bytes.Length];
            for (int i = 0; i < bytes.Length; i += 2) {
                result [i] = bytes [i + 1];
                result [i + 1] = bytes [i];
            }
            return _AddWAVHeader (result);
        }
        
        protected static byte[] _AddWAVHeader (byte[] bytes)
        {
            var header = new byte[44];
            
            var sampleRate = 16000;
            var channels = 1;
            var bitsPerSample = 16;
            
            // 2 bytes × 1 channel × 16000 Hz = 32,000 bytes per second.
            var bytesPerSec = sampleRate * (bitsPerSample / 8) * channels;
            var dataLength = bytes.Length;
            // The RIFF size counts everything after its first 8 bytes: the 36 remaining header
            // bytes plus the data.
            var fileSize = dataLength + 36;
            var newBytes = new byte [bytes.Length + header.Length];
            // This is the size of byte, which is 1, so the BlockCopy counts below equal the array
            // lengths.
            var byteSize = System.Runtime.InteropServices.Marshal.SizeOf (bytes.GetType ().GetElementType ());
            
            header [0] = _ConvertByte("R"); // RIFF
            header [1] = _ConvertByte("I");
            header [2] = _ConvertByte("F");
            header [3] = _ConvertByte("F");
            // Multi-byte fields are written little-endian, lowest byte first.
            header [4] = (byte)((fileSize) & 0xFF); // ファイルサイズ
            header [5] = (byte)((fileSize >> 8) & 0xFF);
            header [6] = (byte)((fileSize >> 16) & 0xFF);
            header [7] = (byte)((fileSize >> 24) & 0xFF);
            header [8] = _ConvertByte("W"); // WAVE
            header [9] = _ConvertByte("A");
            header [10] = _ConvertByte("V");
            header [11] = _ConvertByte("E");
            header [12] = _ConvertByte("f"); // "fmt "
            header [13] = _ConvertByte("m");
            header [14] = _ConvertByte("t");
            header [15] = _ConvertByte(" "); 
            // Writes 16, the fmt chunk length for plain PCM, taken here from bitsPerSample.
            header [16] = (byte)(bitsPerSample); // fmtチャンクのバイト数
            header [17] = 0;
            header [18] = 0;
            header [19] = 0;
            // A value of 1 means uncompressed PCM.
            header [20] = 1; // フォーマットID
            header [21] = 0;
            header [22] = (byte)(channels); // チャンネル数
            header [23] = 0;
            header [24] = (byte)((sampleRate)       & 0xFF); // サンプリングレート
            header [25] = (byte)((sampleRate >> 8)  & 0xFF);
            header [26] = (byte)((sampleRate >> 16) & 0xFF);
            header [27] = (byte)((sampleRate >> 24) & 0xFF);
            header [28] = (byte)((bytesPerSec)       & 0xFF); // データ速度
            header [29] = (byte)((bytesPerSec >> 8)  & 0xFF);
            header [30] = (byte)((bytesPerSec >> 16) & 0xFF);
            header [31] = (byte)((bytesPerSec >> 24) & 0xFF);
            // 2 bytes per frame: 16 bits / 8 × 1 channel.
            header [32] = (byte)(bitsPerSample / 8 * channels); // ブロックサイズ
            header [33] = 0; // 固定
            header [34] = (byte)(bitsPerSample); // サンプルあたりのビット数
            header [35] = 0; // 固定
            header [36] = _ConvertByte("d"); // data
            header [37] = _ConvertByte("a");
            header [38] = _ConvertByte("t");
            header [39] = _ConvertByte("a");
            header [40] = (byte)((dataLength) & 0xFF); // ペイロードのバイト数
            header [41] = (byte)((dataLength >> 8) & 0xFF);
            header [42] = (byte)((dataLength >> 16) & 0xFF);
            header [43] = (byte)((dataLength >> 24) & 0xFF);
            System.Buffer.BlockCopy (header, 0, newBytes, 0, header.Length * byteSize);
            System.Buffer.BlockCopy (bytes, 0, newBytes, header.Length * byteSize, bytes.Length * byteSize);  
            
            return newBytes;
        }
        
        /// <summary>
        /// Takes the first UTF-8 byte, so a single ASCII letter maps to its character code.
        /// </summary>
        protected static byte _ConvertByte (string str)
        {
            return System.Text.Encoding.UTF8.GetBytes (str) [0];
        }

        /// <summary>
        /// Builds an AudioClip from 8-bit or 16-bit PCM bytes starting at a given offset.
        /// </summary>
        public static class AudioClipMaker {

            public const int BASE_CONVERT_SAMPLES = 20480;
            public static readonly float RANGE_VALUE_BIT_8  = 1 / Mathf.Pow( 2.0f, 7.0f ); // -128 ~ 127の値を -1 ~ 1 の出力に変換する
            public static readonly float RANGE_VALUE_BIT_16 = 1 / Mathf.Pow( 2.0f, 15.0f); // -32768 ~ 32767の値を -1 ~ 1 の出力に変換する
            
            public const int BIT_8  = 8;
            public const int BIT_16 = 16;
            
            /// <summary>
            /// raw_data must hold samples × channels values from wav_buf_idx onward.
            /// </summary>
            public static AudioClip Create( string name, byte[] raw_data, int wav_buf_idx, int bit_per_sample, int samples, int channels, int frequency, bool isStream ){
                float[] converted_tmp_buf = CreateRangedRawData( raw_data, wav_buf_idx, samples, channels, bit_per_sample );
                return Create( name, converted_tmp_buf , samples, channels, frequency, isStream );
            }
            
            public static AudioClip Create( string name, float[] ranged_data , int samples, int channels, int frequency, bool isStream ){
                AudioClip audioClip = AudioClip.Create( name, samples, channels, frequency, isStream );
                audioClip.SetData( ranged_data , 0 );
                return audioClip;
            }
            
            /// <summary>
            /// Converts samples × channels values into floats in −1..1, advancing bit_per_sample /
            /// 8 bytes for each value.
            /// </summary>
            public static float[] CreateRangedRawData( byte[] byte_data, int wav_buf_idx, int samples, int channels, int bit_per_sample ){
                float[] converted_buf = new float[ samples * channels ];
                int byte_per   = bit_per_sample / 8;
                int byte_index = wav_buf_idx;

                for( int i = 0 ; i < samples * channels ; ++i){
                    converted_buf [ i ]   = convertByteToFloatData( byte_data, byte_index, bit_per_sample );
                    byte_index            += byte_per;
                }
                
                return converted_buf;
            }
            
            /// <summary>
            /// 8-bit data is unsigned with 128 as silence, so 0 maps to −1 and 255 to 127/128.
            /// 16-bit data is signed, so −32768 maps to −1 and 16384 to 0.5. Any other bit depth
            /// gives 0.
            /// </summary>
            private static float convertByteToFloatData( byte[] byte_data, int idx, int bit_per_sample ){
                float audio_data = 0.0f;
                switch( bit_per_sample ){
                case BIT_8:
                    audio_data = (byte_data[ idx ] - 128) * RANGE_VALUE_BIT_8;
                    break;
                case BIT_16:
                    short audio_data_16 = System.BitConverter.ToInt16( byte_data, idx );
                    audio_data = audio_data_16 * RANGE_VALUE_BIT_16;
                    break;
                }
                
                return audio_data;
            }
        }
    }
}
