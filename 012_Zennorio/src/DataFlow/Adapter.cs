using System;
using Zennorio.ArborSonic3D.Utils.Validation;

namespace Zennorio.DataFlow
{
    /// <summary>
    /// This class can work on three scenarios:
    /// 1) convert input to valid output
    /// 2) convert input to possibly invalid output
    /// 3) forward input as output
    /// 
    /// In case 3) the target will be invalid as soon as the source is invalid.
    /// This is implemented by using a DataInput that is flagged as changed whenever
    /// the source becomes invalid otherwise it is only transfered
    /// 
    /// Scenario 2) works similar but the invalid value needs to be checked in
    /// the DataConverter
    /// </summary>
    class Adapter<TSource, TTarget>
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

            // target gets the default non-null or always-valid check until a Validator is
            // assigned.
            this.target = new DataInput<TTarget>();
            this.source = new DataLink<TSource>();
            this.source.Changed += OnSourceChanged;
        }

        void OnSourceChanged(object sender, EventArgs e)
        {
            // With an invalid source, invalid_value is pushed instead of the converter being
            // called; if the target already holds that value, no Changed fires.
            target.Value = source.IsValid ? converter(source.Value) : invalid_value;
        }

        public TypeConverter Converter { get { return converter; } }
        public Predicate<TTarget> Validator { get { return target.Validator; } set { target.Validator = value; } }

        public IDataLink<TSource> Source { get { return source; } }
        public IDataProvider<TTarget> Target { get { return target; } }
    }
}
