/*
 * Copies each readable property of source onto the property of target with the same name when that
 * property is writable and its type accepts the value. The runtime types are used, not T, and
 * reference values are shared, not cloned.
 */
namespace SelmeLio.Services
{
    public static class Tools
    {
        //浅复制：同名可写属性逐一复制
        public static void PCopy<T>(T source, T target)
        {
            foreach (var p in source.GetType().GetProperties())
            {
                var t = target.GetType().GetProperty(p.Name);
                if (t != null && t.CanWrite && p.CanRead && t.PropertyType.IsAssignableFrom(p.PropertyType))
                {
                    t.SetValue(target, p.GetValue(source));
                }
            }
        }
    }
}
