/*
 * Loads a text asset from Resources and reads it line by line, skipping empty lines and lines that
 * start with '#'. Each remaining line is split on commas and passed to onData, and the non-null
 * results are kept in file order.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace fentedor.DataSource
{
    public class CSVLoader
    {
        public T[] Execute <T> (string path, System.Func<string[], T> onData)
        {
            var list = new List<T> ();
            
            var textAsset = Resources.Load<TextAsset>(path);
            var reader = new StringReader(textAsset.text);

            while (reader.Peek() > -1)
            {
                var line = reader.ReadLine();
                // 空行とコメント行は飛ばす
                if (line.Length == 0 || line[0] == '#') {
                    continue;
                }

                // A plain split: a quoted field that contains commas does not stay whole.
                var entity = onData (line.Split (','));
                if (null != entity) {
                    list.Add (entity);
                }
            }

            return list.ToArray();
        }
    }
}
