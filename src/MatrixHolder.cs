/*
 * Wraps a Matrix so list controls display its label while the matrix object stays reachable.
 */
namespace RackUtils
{
	using Ems.Model.Configuration;

	public class MatrixHolder
	{
		private Matrix _matrix = null;

		public MatrixHolder (Matrix matrix)
		{
			_matrix = matrix;
		}
		public override string ToString()
		{
			return _matrix.Label;
		}
		public Matrix Matrix {get{ return _matrix;}}
	}
}
