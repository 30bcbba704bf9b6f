using Autodesk.AutoCAD;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Runtime;

using Rennetor.LiveLink.AutoCAD.Common;
using Rennetor.LiveLink.AutoCAD.Interfaces;
using Rennetor.LiveLink.AutoCAD.Enums;
