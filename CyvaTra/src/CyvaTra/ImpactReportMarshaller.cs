using System;
using System.Runtime.InteropServices;
using System.Collections.Generic;
using System.Text;



namespace CyvaTra
{
   /// <summary>
   /// Marshals a string array as a native array of pointers, each to a separately allocated UTF-32
   /// string ending in four zero bytes.
   /// </summary>
   public class UTF32ArrayMarshaller : ICustomMarshaler
   {
      public IntPtr MarshalManagedToNative (object managedObj)
      {
         if (managedObj == null)
            return IntPtr.Zero;

         if ((managedObj is string[]) == false)
            throw new MarshalDirectiveException("UTF32Mershaller must be used on an int array.");

         // Create necessary space in unmanaged memory 
         string[] array = (string[]) managedObj;
         int pointerSize = array.Length * IntPtr.Size;
         IntPtr pNativeData;

         // Allocate a chunk of unmanaged memory.

         IntPtr[] pointerArray = new IntPtr[array.Length];
         for (int idx = 0; idx < array.Length; ++idx) {

            byte[] wstring;
            if (array[idx] != null) {
               wstring = Encoding.UTF32.GetBytes(array[idx]);
            }
            else {
               // A null element becomes an empty string, so every slot holds a valid pointer to
               // just the terminator.
               wstring = Encoding.UTF32.GetBytes("");
            }

            // Four extra bytes hold the UTF-32 terminator, e.g. "ab" takes 8 bytes of data plus 4,
            // 12 in all.
            int allocSize = wstring.Length + 4;
            pointerArray[idx] = Marshal.AllocHGlobal(allocSize);
            Marshal.Copy(wstring, 0, pointerArray[idx], wstring.Length);
            Marshal.Copy(g_wstring_endl, 0, pointerArray[idx] + wstring.Length, 4);
         }

         pointerSize = array.Length * IntPtr.Size;
         pNativeData = Marshal.AllocHGlobal(pointerSize);
         // Pointers are written at the platform width, 8 bytes each on 64-bit and 4 on 32-bit.
         if (IntPtr.Size == 8)
         {
            long[] longPointerArray = new long[array.Length];
            for (int idx = 0; idx < array.Length; ++idx) {
               longPointerArray[idx] = pointerArray[idx].ToInt64();
            }

            Marshal.Copy(longPointerArray, 0, pNativeData, longPointerArray.Length);
         }
         else
         {
            int[] intPointerArray = new int[array.Length];
            for (int idx = 0; idx < array.Length; ++idx) {
               intPointerArray[idx] = pointerArray[idx].ToInt32();
            }

            Marshal.Copy(intPointerArray, 0, pNativeData, intPointerArray.Length);
         }

         // Save the information about allocated blocks and lengths in managed memory.
         lock (managedObjects) {
            try {
               // The array is recorded by its native pointer because CleanUpNativeData receives
               // only the pointer and needs the element count to free each string.
               managedObjects.Add(pNativeData, managedObj);
            }
            catch { }
         }


         // Return unmanaged memory pointer.
         return pNativeData;
      }

      public object MarshalNativeToManaged (IntPtr pNativeData)
      {
         return null;
      }

      public void CleanUpNativeData (IntPtr pNativeData)
      {
         int num_strings = 0;

         // Normally, you have no information about the size of the native data.
         // In that case, get the serialized size from managed memory.
         lock (managedObjects) {
            try {
               // If the pointer was never recorded, the lookup throws, the count stays zero and
               // only the outer block is freed.
               var str_array = ((string[]) managedObjects[pNativeData]);

               // After this point, you will be unable to get the size of the native data, if need to.
               // In that case, implement some indication of it in the managed memory class too.
               num_strings = str_array.Length;
               managedObjects.Remove(pNativeData);
            }
            catch { }
         }

         if (num_strings > 0) {
            var pointer_arr = new IntPtr[num_strings];
            // Reads back the string pointers from the native block, which must still hold the
            // values written at marshal time.
            Marshal.Copy(pNativeData, pointer_arr, 0, num_strings);

            // Free allocated memory.
            for (int idx = 0; idx < num_strings; ++idx) {
               Marshal.FreeHGlobal(pointer_arr[idx]);
            }
         }

         // The pointer block is freed after the strings, since the string addresses are read from
         // it.
         Marshal.FreeHGlobal(pNativeData);
      }

      public void CleanUpManagedData (object managedObj)
      {
         // Nothing to do since all data can be garbage collected.
      }

      public int GetNativeDataSize ()
      {
         return -1;
      }

      public static ICustomMarshaler GetInstance (string cookie)
      {
         return new UTF32ArrayMarshaller();
      }


      /// <summary>
      /// Per-instance map from native block to its source array, guarded by a lock on itself.
      /// </summary>
      Dictionary<IntPtr, Object> managedObjects = new Dictionary<IntPtr, Object>();
      static byte[] g_wstring_endl = new byte[4] { 0, 0, 0, 0};
   }



   /// <summary>
   /// Marshals one string as UTF-32 with a four-byte zero terminator in a single allocation.
   /// </summary>
   public class UTF32Marshaller : ICustomMarshaler
   {
      public IntPtr MarshalManagedToNative (object managedObj)
      {
         if (managedObj == null)
            return IntPtr.Zero;

         if ((managedObj is string) == false)
            throw new MarshalDirectiveException("UTF32Mershaller must be used on an int array.");

         // Create necessary space in unmanaged memory 
         string str = (string) managedObj;
         byte[] wstring = Encoding.UTF32.GetBytes(str);
         int pointerSize = wstring.Length + 4;

         // Allocate a chunk of unmanaged memory.
         IntPtr pNativeData = Marshal.AllocHGlobal(pointerSize);

         Marshal.Copy(wstring, 0, pNativeData, wstring.Length);
         Marshal.Copy(g_wstring_endl, 0, pNativeData + wstring.Length, 4);
         return pNativeData;
      }

      public object MarshalNativeToManaged (IntPtr pNativeData)
      {
         return null;
      }

      public void CleanUpNativeData (IntPtr pNativeData)
      {
         // One allocation per string, so freeing the pointer releases everything.
         Marshal.FreeHGlobal(pNativeData);
      }

      public void CleanUpManagedData (object managedObj)
      {
         // Nothing to do since all data can be garbage collected.
      }

      public int GetNativeDataSize ()
      {
         return -1;
      }

      public static ICustomMarshaler GetInstance (string cookie)
      {
         return new UTF32Marshaller();
      }


      static byte[] g_wstring_endl = new byte[4] { 0, 0, 0, 0};
   }



}
