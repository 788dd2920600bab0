/*
 * Holds the numbers for paging a view (count, index, size, data length) as plain settable values
 * with no checks. The history page size is a fixed 25.
 */
namespace Torridex.Client
{
    public class PageViewData
    {
        public const int HistoryPageSize = 25;
        
        private int _count;

        private int _index;

        private int _size;

        private int _dataLength;

        public int DataLength {
            get { return _dataLength; }
            set { _dataLength = value; }
        }

        public int Size {
            get { return _size; }
            set { _size = value; }
        }

        public int Index {
            get { return _index; }
            set { _index = value; }
        }

        public int Count {
            get { return _count; }
            set { _count = value; }
        }

        public PageViewData() { }
    }
}
