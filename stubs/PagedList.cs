// Bản thay thế (stand-in) cho gói PagedList, không có trên máy chủ gói ở đây:
// chỉ những gì controller và trang danh sách dùng.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace PagedList
{
    public interface IPagedList<out T> : IEnumerable<T>
    {
        int PageNumber { get; }
        int PageCount { get; }
        bool HasPreviousPage { get; }
        bool HasNextPage { get; }
    }

    public class PagedList<T> : IPagedList<T>
    {
        private readonly List<T> trang;

        /// <summary>
        /// This class does not check pageNumber or pageSize. The PagedList package throws
        /// ArgumentOutOfRangeException when either is below 1.
        /// </summary>
        public PagedList(IQueryable<T> nguon, int pageNumber, int pageSize)
        {
            PageNumber = pageNumber;
            PageCount = (int)Math.Ceiling(nguon.Count() / (double)pageSize);
            trang = nguon.Skip((pageNumber - 1) * pageSize).Take(pageSize).ToList();
        }

        public int PageNumber { get; }
        public int PageCount { get; }
        public bool HasPreviousPage => PageNumber > 1;
        public bool HasNextPage => PageNumber < PageCount;

        public IEnumerator<T> GetEnumerator() => trang.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public static class PagedListExtensions
    {
        public static IPagedList<T> ToPagedList<T>(this IQueryable<T> nguon, int pageNumber, int pageSize)
        {
            return new PagedList<T>(nguon, pageNumber, pageSize);
        }
    }
}
