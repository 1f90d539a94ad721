/*
 * Converts values from a connected TSource provider into a TTarget input that other links can
 * read. Each Changed event from the source link runs OnSourceChanged, which stores the result in
 * the target. The target then raises its own Changed only if the stored value differs. Validator
 * is passed straight through to the target.
 */
using Zennorio.ArborSonic3D.Utils;
using Zennorio.ArborSonic3D.Utils.Diagnostics;
using Zennorio.ArborSonic3D.Utils.Validation;
using System;

namespace Zennorio.DataFlow
{
    public class Adapter<TSource,TTarget>
    {
        public delegate TTarget TypeConverter(TSource src);

        DataLink<TSource> source;
        DataInput<TTarget> target;
        TypeConverter converter;
        TTarget invalid_value;

        public Adapter(TypeConverter converter, TTarget invalid_value)
        {
            Ensure.IsNotNull(converter, "converter");

            this.converter = converter;
            this.invalid_value = invalid_value;

            target = new DataInput<TTarget>();
            source = new DataLink<TSource>();
            source.Changed += OnSourceChanged;
        }
        void OnSourceChanged(object sender, EventArgs e)
        {
            // A disconnected or invalid source stores invalid_value, so converter is never called
            // on a value that cannot be read.
            target.Value = source.IsValid ? converter(source.Value) : invalid_value;
        }
        public TypeConverter Converter { get { return converter; } }

        public System.Predicate<TTarget> Validator { get { return target.Validator; } set { target.Validator = value; } }

        public IDataLink<TSource> Source { get { return source; } }
        public IDataProvider<TTarget> Target { get { return target; } }
    }
}
