using System;

namespace MineLia
{
    public interface ITableContainer
    {
        /// <summary>
        /// Keep track of objects within the API to return back all created tables
        /// </summary>
        /// <param name="table">A table that can be removed when container is removed</param>
        void RegisterTable(IDisposable table);
    }
}
