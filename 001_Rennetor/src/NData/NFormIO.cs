/*
 * Holds plain data objects for labels with formatted text, breadcrumb headers, color selectors,
 * display tables and server-reported exceptions. Most types only hold values; their constructors
 * create empty lists, usually behind protected or private setters, so callers add items in place.
 * NException gathers message text, per-message parameters, a stack trace and application method
 * errors, and NStackTraceElement is the only type with behavior, formatting one trace frame as
 * text.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;


namespace Rennetor.NData
{
    public class NHTMLTextFormat
    {
        public string Text
        {
            get;
            set;
        }
        public NColor Color
        {
            get;
            set;
        }
        public NColor BgColor
        {
            get;
            set;
        }
        public bool Sub
        {
            get;
            set;
        }
        public bool Sup
        {
            get;
            set;
        }
        public bool Italic
        {
            get;
            set;
        }
        public bool Bold
        {
            get;
            set;
        }
        public bool Center
        {
            get;
            set;
        }
        public bool Br
        {
            get;
            set;
        }
        public bool Symb
        {
            get;
            set;
        }
    }
    
    public class NBreadcrumbHeader
    {
        public string Text
        {
            get;
            set;
        }
        public NMenu ToolBar
        {
            get;
            set;
        }
        public string[] Breadcrumbs
        {
            get;
            set;
        }
    }
    
    /// <summary>
    /// Colors is filled in place; Selected is a separate reference, and nothing here requires it to
    /// be one of the list's entries.
    /// </summary>
    public class NColorSelector : NWidget
    {
        public NColor Selected
        {
            get;
            set;
        }
        public List<NColor> Colors
        {
            get;
            protected set;
        }
        public string Title
        {
            get;
            set;
        }
        public string ColorText
        {
            get;
            set;
        }
        public NColorSelector()
        {
            Colors = new List<NColor>();
        }
    }
    
    public class NException
    {
        public string Message
        {
            get;
            set;
        }
        
        public string MessageResource
        {
            get;
            set;
        }
        
        public string MessageUrl
        {
            get;
            set;
        }

        public List<NExceptionMessage> MessageList { 
            get; 
            private set;
        }

        public bool RennetorError { 
            get;
            set;
        }

        public bool OutOfMemory { 
            get;
            set;
        }

        public bool HasLogFile { 
            get;
            set;
        }

        public bool ForceClose { 
            get;
            set;
        }

        public string ServerFlExceptionClass { 
            get;
            set;
        }

        public bool LowPriorityError {
            get;
            set;
        }

        public List<NStackTraceElement> StackTrace { 
            get;
            protected set;
        }

        public List<NApplicationMethodError> ApplicationMethodErrors { 
            get;
            set;
        }
        
        /// <summary>
        /// All three lists start empty, so StackTrace, MessageList and ApplicationMethodErrors can
        /// be iterated without null checks; only ApplicationMethodErrors has a public setter and
        /// can be replaced.
        /// </summary>
        public NException()
        {
            StackTrace = new List<NStackTraceElement>();
            MessageList = new List<NExceptionMessage>();
            ApplicationMethodErrors = new List<NApplicationMethodError>();
        }
    }
    
    /// <summary>
    /// Adds a Details list that, like the base lists, starts empty and changes only in place.
    /// </summary>
    public class NLicenseException : NException
    {
        public List<string> Details {
            get;
            private set;
        }
        public NLicenseException()
        {
            Details = new List<string>();
        }
    }
    
    public class NExceptionMessage
    {
        public string Message
        {
            get;
            set;
        }

        /// <summary>
        /// Each entry is a string array; this class does not fix the array's length.
        /// </summary>
        public List<string[]> ParameterPairs { 
            get;
            private set;
        }
        public NExceptionMessage()
        {
            ParameterPairs = new List<string[]>();
        }
    }
    
    public class NStackTraceElement
    {
        public string ClassName
        {
            get;
            set;
        }

        public string MethodName
        {
            get;
            set;
        }

        public string FileName
        {
            get;
            set;
        }

        public int LineNumber
        {
            get;
            set;
        }

        /// <summary>
        /// Builds Class.Method(File:Line) when LineNumber is zero or more, and Class.Method(Unknown
        /// source) otherwise. For example, ClassName "Parser", MethodName "read", FileName
        /// "Parser.cs" and LineNumber 12 give "Parser.read(Parser.cs:12)", while LineNumber -1
        /// gives "Parser.read(Unknown source)".
        /// </summary>
        public override string ToString()
        {
            // A null ClassName gives an empty builder, so the text then starts with the dot; a
            // null MethodName or FileName appends nothing.
            StringBuilder sBuilder = new StringBuilder(ClassName);
            sBuilder.Append(".").Append(MethodName).Append("(");
            if (LineNumber >= 0)
            {
                sBuilder.Append(FileName).Append(":").Append(LineNumber);
            }
            else
            {
                sBuilder.Append("Unknown source");
            }
            sBuilder.Append(")");
            return sBuilder.ToString();
        }
    }
    
    public class NHTMLLabel : NWidget
    {
        public string Text
        {
            get;
            set;
        }
        
        public string Icon
        {
            get;
            set;
        }
        
        public int Width
        {
            get;
            set;
        }
        
        public int Height
        {
            get;
            set;
        }

        public List<NHTMLTextFormat> HtmlTextFormats
        {
            get;
            protected set;
        }
        
        /// <summary>
        /// Width and Height start at -1 rather than 0, and the format list starts empty and is
        /// filled in place.
        /// </summary>
        public NHTMLLabel()
        {
            Width = -1;
            Height = -1;
            HtmlTextFormats = new List<NHTMLTextFormat>();
        }
    }

    public class NDisplayTable : NWidget
    {
        public List<string> ColumnHeaders
        {
            get;
            protected set;
        }
        public List<string[]> TableData
        {
            get;
            protected set;
        }
        public int[] Selected
        {
            get;
            set;
        }
        public bool MultiSelect
        {
            get;
            set;
        }
        public int[] DefaultColumnWidths
        {
            get;
            set;
        }
        public List<NTableCellForeground> Foregrounds
        {
            get;
            protected set;
        }
        /// <summary>
        /// Headers, table data and foreground entries start empty, and DefaultColumnWidths is an
        /// empty array, so a new table holds no data but no null collections either.
        /// </summary>
        public NDisplayTable()
        {
            ColumnHeaders = new List<string>();
            TableData = new List<string[]>();
            Foregrounds = new List<NTableCellForeground>();
            DefaultColumnWidths = new int[] {};
        }
    }
}
