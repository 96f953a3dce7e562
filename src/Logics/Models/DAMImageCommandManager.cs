/*
 * Supplies the DAM image editing command mediators: plain CommandMediator instances for rotate,
 * flip and reset, and ParametricCommandMediator<double> for lens distortion, chromatic aberration
 * and defringe. Each property creates its mediator on first read and keeps it in the backing
 * field, while its protected setter lets derived classes install another instance.
 */
using Common.Infrastructure.Mediators.Abstract;
using Common.Infrastructure.Mediators.Base;

namespace Sydalin.DAM.Core.Logics.Models
{
    public class DAMImageCommandManager : ImageCommandManager
    {
        #region Fields

        private CommandMediator _rotateRight;
        private CommandMediator _rotateLeft;
        private CommandMediator _flipVertical;
        private CommandMediator _flipHorizontal;
        private CommandMediator _resetFlipRotate;
        /// <summary>
        /// These three mediators carry a double argument with their command.
        /// </summary>
        private ParametricCommandMediator<double> _fixLensDistortion;
        private ParametricCommandMediator<double> _removeChromaticAberration;
        private ParametricCommandMediator<double> _defringe;

        #endregion

        #region Properties

        /// <summary>
        /// The getter creates the mediator on first read; the protected setter overwrites the
        /// field, and setting null makes the next read create a fresh mediator.
        /// </summary>
        public override CommandMediator RotateRight
        {
            get => this._rotateRight ?? (this._rotateRight = new CommandMediator());
            protected set => this._rotateRight = value;
        }

        public override CommandMediator RotateLeft
        {
            get => this._rotateLeft ?? (this._rotateLeft = new CommandMediator());
            protected set => this._rotateLeft = value;
        }

        public override CommandMediator FlipHorizontal
        {
            get => this._flipHorizontal ?? (this._flipHorizontal = new CommandMediator());
            protected set => this._flipHorizontal = value;
        }

        public override CommandMediator ResetFlipRotate
        {
            get => this._resetFlipRotate ?? (this._resetFlipRotate = new CommandMediator());
            protected set => this._resetFlipRotate = value;
        }

        public override CommandMediator FlipVertical
        {
            get => this._flipVertical ?? (this._flipVertical = new CommandMediator());
            protected set => this._flipVertical = value;
        }

        /// <summary>
        /// Same lazy pattern, with a double parameter type.
        /// </summary>
        public override ParametricCommandMediator<double> FixLensDistortion
        {
            get => this._fixLensDistortion ?? (this._fixLensDistortion = new ParametricCommandMediator<double>());
            protected set => this._fixLensDistortion = value;
        }

        public override ParametricCommandMediator<double> RemoveChromaticAberration
        {
            get => this._removeChromaticAberration ?? (this._removeChromaticAberration = new ParametricCommandMediator<double>());
            protected set => this._removeChromaticAberration = value;
        }

        public override ParametricCommandMediator<double> Defringe
        {
            get => this._defringe ?? (this._defringe = new ParametricCommandMediator<double>());
            protected set => this._defringe = value;
        }

        #endregion
    }
}
