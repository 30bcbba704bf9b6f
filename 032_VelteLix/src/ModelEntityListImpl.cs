/*
 * Presents a list of entities kept by APIEngine as an IEnumerable<T>, plus tag-based list
 * operations. The operations forward to APIEngine.RunMethod with marker/value pairs and cast the
 * reply to T, String, String[] or int. Enumeration uses a nested enumerator that asks
 * APIEngine.RunListIterator for one item per MoveNext, by index, so nothing is cached locally. An
 * int reply is taken as a sign that the list changed, and from then on the enumerator refuses all
 * further use.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using VelteLix.Engine;

namespace VelteLix
{
 public class ModelEntityListImpl<T> : ModelEntityImpl, ModelEntityList<T>
 {
  internal ModelEntityListImpl(int ModelID, int ObjectID) : base(ModelID, ObjectID)
  {
  }

  /// <summary>
  /// Each call builds a fresh enumerator that starts before the first item, so separate foreach
  /// loops do not share a position; building one also calls size() on the engine.
  /// </summary>
  public IEnumerator<T> GetEnumerator()
  {
   return new ModelEntityListEnumerator(this);
  }

  System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
  {
   return new ModelEntityListEnumerator(this);
  }

  internal class ModelEntityListEnumerator : IEnumerator<T>
  {
   internal ModelEntityListImpl<T> List { get; private set; }

   /// <summary>
   /// Read once when the enumerator is built; later changes to the list do not update it.
   /// </summary>
   internal int OrigSize { get; private set; }

   internal ModelEntityListEnumerator(ModelEntityListImpl<T> list)
   {
    List = list;
    OrigSize = list.size();
   }

   /// <summary>
   /// Index of the item held in current; it starts at -1 so the first MoveNext requests index 0,
   /// the second index 1, and so on.
   /// </summary>
   int position = -1;
   /// <summary>
   /// Once cleared it stays cleared: MoveNext and Reset both throw from then on, and no member sets
   /// it back to true.
   /// </summary>
   bool valid = true;

   private T current;

   /// <summary>
   /// Holds default(T) before the first MoveNext and after Reset.
   /// </summary>
   public T Current
   {
    get
    {
     return current;
    }
   }

   public void Dispose()
   {
   }

   object System.Collections.IEnumerator.Current
   {
    get
    {
     return current;
    }
   }

   public bool MoveNext()
   {
    if (!valid)
    {
     throw new System.InvalidOperationException("List has been modified.");
    }
    // Requests the item after position; res is checked for a boxed int before it is treated as an
    // item.
    Object res = APIEngine.RunListIterator<T>(this, position + 1);
    if (res is int)
    {
     // valid is cleared before throwing so that any later MoveNext or Reset also fails; position
     // is left unchanged.
     valid = false;
     throw new System.InvalidOperationException("List has been modified.");
    }
    // Position advances even when res is null; a null reply makes this call return false, which
    // ends a foreach.
    position++;
    current = (T)res;
    return !(res == null);
   }

   public void Reset()
   {
    if (!valid)
    {
     throw new System.InvalidOperationException("List has been modified.");
    }
    // Clearing current and going back to -1 makes the next MoveNext start over at index 0.
    current = default(T);
    position = -1;
   }
  }

  public T duplicate(String newTag, String tag)
  {
   return (T)APIEngine.RunMethod(this, "duplicate", new Object[] { PrimitiveDataTypeSerializer.STRING, newTag, PrimitiveDataTypeSerializer.STRING, tag, });
  }

  public T duplicateTo(String newTag, String tag, String insertAfter)
  {
   return (T)APIEngine.RunMethod(this, "duplicateTo", new Object[] { PrimitiveDataTypeSerializer.STRING, newTag, PrimitiveDataTypeSerializer.STRING, tag, PrimitiveDataTypeSerializer.STRING, insertAfter, });
  }

  public String[] tags()
  {
   return (String[])APIEngine.RunMethod(this, "tags", new Object[] {  });
  }

  public int size()
  {
   // Unboxes the engine reply, so a null or non-int result throws rather than returning 0.
   return (int)APIEngine.RunMethod(this, "size", new Object[] {  });
  }

  public void remove(String tag)
  {
   APIEngine.RunMethod(this, "remove", new Object[] { PrimitiveDataTypeSerializer.STRING, tag, });
  }

  public String uniquetag(String tag)
  {
   return (String)APIEngine.RunMethod(this, "uniquetag", new Object[] { PrimitiveDataTypeSerializer.STRING, tag, });
  }

  public int index(String tag)
  {
   return (int)APIEngine.RunMethod(this, "index", new Object[] { PrimitiveDataTypeSerializer.STRING, tag, });
  }

  public T get(String tag)
  {
   return (T)APIEngine.RunMethod(this, "get", new Object[] { PrimitiveDataTypeSerializer.STRING, tag, });
  }

  public void clear()
  {
   APIEngine.RunMethod(this, "clear", new Object[] {  });
  }

  public T copy(String newTag, String tag)
  {
   return (T)APIEngine.RunMethod(this, "copy", new Object[] { PrimitiveDataTypeSerializer.STRING, newTag, PrimitiveDataTypeSerializer.STRING, tag, });
  }

  public T copy(String newTag, String tag, String model)
  {
   return (T)APIEngine.RunMethod(this, "copy", new Object[] { PrimitiveDataTypeSerializer.STRING, newTag, PrimitiveDataTypeSerializer.STRING, tag, PrimitiveDataTypeSerializer.STRING, model, });
  }

  public T copyTo(String newTag, String tag, String insertAfter)
  {
   return (T)APIEngine.RunMethod(this, "copyTo", new Object[] { PrimitiveDataTypeSerializer.STRING, newTag, PrimitiveDataTypeSerializer.STRING, tag, PrimitiveDataTypeSerializer.STRING, insertAfter, });
  }
 }
}
